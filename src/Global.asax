<%@ Application Inherits="EvmeDex.Global" %>
