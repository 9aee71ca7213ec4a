<%@ Page Language="C#" AutoEventWireup="false" Inherits="EvmeDex.MainWebForm" %>
<!DOCTYPE html>
<html>
<head><title>EvmeDex</title></head>
<body>
	<form id="MainWebForm" method="post" runat="server">
		<h1><asp:Label id="Label1" runat="server">Send an SMS</asp:Label></h1>
		<p>
			<asp:Label id="Label4" runat="server" AssociatedControlID="TextBox_PhoneNumber">Phone number:</asp:Label>
			<asp:TextBox id="TextBox_PhoneNumber" runat="server"></asp:TextBox>
			<asp:RegularExpressionValidator id="RegularExpressionValidator1" runat="server" ControlToValidate="TextBox_PhoneNumber" ValidationExpression="[0-9()\- ]+" ErrorMessage="No correct phone number!"></asp:RegularExpressionValidator>
		</p>
		<p>
			<asp:Label id="Label2" runat="server" AssociatedControlID="TextBox_SMSText">SMS text:</asp:Label><br>
			<asp:TextBox id="TextBox_SMSText" runat="server" TextMode="MultiLine" onkeyup="document.getElementById('Label_CharCount').innerHTML=this.value.length"></asp:TextBox>
		</p>
		<p>
			<asp:Label id="Label3" runat="server">Characters:</asp:Label>
			<asp:Label id="Label_CharCount" runat="server">0</asp:Label>
		</p>
		<p>
			<asp:Button id="Button_Send" runat="server" Text="Send"></asp:Button>
			<asp:Button id="Button_Reset" runat="server" Text="Reset" CausesValidation="False"></asp:Button>
		</p>
	</form>
</body>
</html>
