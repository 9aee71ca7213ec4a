/*
 * A web form that stores a phone number and an SMS text as a row in an Access database through OLE
 * DB, together with the client's resolved host name and a timestamp. OnInit hides every control,
 * resolves the client address by reverse DNS into strComputerName, and shows the controls again
 * only if that succeeds. Button_Send_Click strips delimiters from the number, reads the database
 * path from DatabaseSetting.xml, builds a Jet connection string and runs a parameterized insert
 * inside a transaction. WriteSMSStatus and WriteErrorMessage hide the controls and write a plain
 * status message to the response instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Xml;
using System.Net;
using System.Net.Sockets;

namespace EvmeDex
{
	/// <summary>
	/// Summary description for MainWebForm.
	/// </summary>
	public class MainWebForm : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox TextBox_PhoneNumber;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox TextBox_SMSText;
		protected System.Web.UI.WebControls.Button Button_Send;
		protected System.Web.UI.WebControls.Button Button_Reset;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label_CharCount;
		protected System.Data.OleDb.OleDbCommand oleDbCommand1;
		protected System.Data.OleDb.OleDbConnection oleDbConnection1;

		/// <summary>
		/// Holds the host name followed by the first resolved address in brackets, as in
		/// "host[address]"; it stays null if resolution fails, and the insert then stores an empty
		/// string.
		/// </summary>
		protected string strComputerName;
		protected bool bReload=false;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			try
			 {
				// Disable all controls until setup finished
				for(int i=0; i< this.Controls.Count; i++)
					this.Controls[i].Visible=false;

				//Get remote client address.
				IPAddress ip =  IPAddress.Parse(Request.ServerVariables["REMOTE_ADDR"]);
				//From ip address get host name
				IPHostEntry hostEntry  = Dns.GetHostByAddress(ip);

				IPAddress[] hostAddresses = hostEntry.AddressList;

				strComputerName = hostEntry.HostName;
				// Only the first entry of the address list is appended; an empty list leaves just
				// the host name.
				if(hostAddresses.Length >0)
					strComputerName = strComputerName + ('[' + hostAddresses[0].ToString() + ']');

				// Enable all controls
				for(int i=0; i< this.Controls.Count; i++)
					this.Controls[i].Visible=true;
			}
			catch (SocketException exSock)
			{
				// Each handler returns with every control still hidden, so the form cannot be used
				// for this request.
				Response.Write("SocketException caught!!!<br>");
				Response.Write("Source : " + exSock.Source + "<br>");
				Response.Write("Message : " + exSock.Message + "<br>");
				return;
			}
			catch (FormatException exFor)
			{  
				Response.Write("FormatException caught!!!<br>");
				Response.Write("Source : " + exFor.Source + "<br>");
				Response.Write("Message : " + exFor.Message + "<br>");
				return;
			}
			catch (ArgumentNullException exArgNull)
			{
				Response.Write("ArgumentNullException caught!!!<br>");
				Response.Write("Source : " + exArgNull.Source + "<br>");
				Response.Write("Message : " + exArgNull.Message + "<br>");
				return;
			}
			catch (Exception ex)
			{
				Response.Write("Exception caught!!!<br>");
				Response.Write("Source : " + ex.Source + "<br>");
				Response.Write("Message : " + ex.Message + "<br>");
				return;
			}
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.oleDbCommand1 = new System.Data.OleDb.OleDbCommand();
			this.oleDbConnection1 = new System.Data.OleDb.OleDbConnection();
			this.Button_Send.Click += new System.EventHandler(this.Button_Send_Click);
			this.Button_Reset.Click += new System.EventHandler(this.Button_Reset_Click);
			this.oleDbCommand1.Connection = this.oleDbConnection1;
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion

		private void Button_Send_Click(object sender, EventArgs e)
		{			
			//Insert phonenumber and SMSText into Access DB

			//Check input for correct format
			if ((RegularExpressionValidator1.IsValid==true)&&(TextBox_SMSText.Text.Length!=0))
			{
				//Check for delimeter characters and remove it
				string strPhone=TextBox_PhoneNumber.Text;
				string strChar;
				int iIndex;
				// Every parenthesis, hyphen and space is removed, so "(555) 123-4567" becomes
				// "5551234567".
				strChar="()- ";
				for (int i=0;i<strChar.Length;i++)
				{
					iIndex=strPhone.IndexOf(strChar[i]);
					while (iIndex>-1)
					{
						strPhone=strPhone.Remove(iIndex,1);
						iIndex=strPhone.IndexOf(strChar[i]);
					}
				}

				// Format date and time
				string strDateTime;
				// The time is stored as text, formatted with the server's current culture.
				strDateTime=DateTime.Now.ToString();

				// Set Connection-String and insert data
				XmlTextReader r=null;
				string strValue,strResult;
				strResult="Provider=Microsoft.Jet.OLEDB.4.0; Data Source=";
				strValue="";

				// Get db file- path from XML file
				try
				{
					r = new XmlTextReader (Server.MapPath(@"DatabaseSetting.xml"));
					
					// Only the first attribute of each element is examined, and the scan stops at
					// the first one named "path"; if none is found, strValue stays empty and the
					// Data Source is empty.
					while (r.Read()) 
					{
						if (r.NodeType == XmlNodeType.Element) 
						{
							r.MoveToNextAttribute();

							if(r.HasValue) 
								if(r.Name=="path")
								{	
									strValue=r.Value; 
									break;
								}
						}
					}
				}
				finally
				{
					// The reader is closed even when reading throws, but the exception still
					// leaves the click handler.
					if (r!=null)
						r.Close();
				}

				// Strips leading and trailing CR and LF characters that a line break in the XML
				// value would add.
				strResult=strResult+strValue.Trim('\r','\n');
			
				oleDbConnection1.ConnectionString = strResult;
				oleDbCommand1.CommandText="INSERT INTO UserSMSTable " + 
							"(usSenderPhone, usSMSText,usComputerName, usTimeStamp) VALUES (?, ?, ?, ?)";
				oleDbCommand1.Parameters.Clear();
				// OLE DB binds "?" placeholders by position, so these must be added in the column
				// order of the INSERT.
				oleDbCommand1.Parameters.AddWithValue("?", strPhone);
				oleDbCommand1.Parameters.AddWithValue("?", TextBox_SMSText.Text);
				oleDbCommand1.Parameters.AddWithValue("?", strComputerName ?? "");
				oleDbCommand1.Parameters.AddWithValue("?", strDateTime);
				oleDbCommand1.CommandType = CommandType.Text;
				oleDbCommand1.Connection.Open();
				// The command must be enlisted in the transaction opened on its connection before
				// it can execute.
				oleDbCommand1.Transaction = oleDbCommand1.Connection.BeginTransaction();

				try
				{
					if(oleDbCommand1.ExecuteNonQuery()==-1)
					{
						oleDbCommand1.Transaction.Rollback();
					}
					oleDbCommand1.Transaction.Commit();
					WriteSMSStatus(true);  //SMS was send successfully!
				}
				catch(Exception ex)
				{
					// The failure status is written before the rollback, and a rollback error is
					// reported only while the transaction still has a connection.
					WriteSMSStatus(false); //Error while sending

					/*
					 * Attempt to roll back the transaction. 
					 */
					try
					{
						oleDbCommand1.Transaction.Rollback();
					}
					catch (OleDbException exRollback)
					{
						if (oleDbCommand1.Transaction.Connection != null)
								Response.Write(@"<br>An exception of type " + exRollback.GetType() +
									" was encountered while attempting to roll back the transaction.");
					}
			
					Response.Write(@"<br>An exception of type " + ex.GetType() +
										" was encountered while inserting the data.");
					Response.Write(@"<br>Neither record was written to database.");
				}
				finally
				{
					// The connection is closed whether or not the insert succeeded.
					oleDbCommand1.Connection.Close();
				}
			}
			else
			{
				WriteErrorMessage();  // write error message
			}
		}

		//Write message about sending of SMS and clear input fields
		private void WriteSMSStatus(bool  bSuccesfull)
		{
			// Disable all controls
			for(int i=0; i< this.Controls.Count; i++)
				this.Controls[i].Visible=false;

			// The controls are hidden first so that only this message shows, and the text boxes
			// are cleared afterwards.
			if (bSuccesfull==true)
				Response.Write("SMS was send successfully!");
			else
				Response.Write("Error by sending!");

			TextBox_PhoneNumber.Text="";
			TextBox_SMSText.Text="";
		}

		private void WriteErrorMessage()
		{
			// Disable all controls
			for(int i=0; i< this.Controls.Count; i++)
						this.Controls[i].Visible=false;

			// Both messages are written when both checks fail.
			if(RegularExpressionValidator1.IsValid!=true)
				Response.Write("No correct phone number! <br> ");
			if (TextBox_SMSText.Text.Length==0)
				Response.Write("No correct SMS Text! <br> ");
		}

		/// <summary>
		/// Only the two text boxes are cleared; nothing is written to the database or the response.
		/// </summary>
		private void Button_Reset_Click(object sender, System.EventArgs e)
		{
			TextBox_PhoneNumber.Text="";
			TextBox_SMSText.Text="";
		}
	}
}
