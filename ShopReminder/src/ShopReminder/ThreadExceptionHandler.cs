using System;
using System.Windows.Forms;
using System.Threading;
using System.Data.SqlClient;

using ShopLib;

using SoapProxy;
using ZenvaDor;

namespace ShopReminder
{
	//Catches Unhandled Exceptions that occur in our application
	class ThreadExceptionHandler
	{
		//Handles the exception event from our application
		public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// How to handle the exception is up to the application.
			Context.Current.AppLog.WriteException(e.Exception);

			//Display an error message to the User:
			System.Windows.Forms.MessageBox.Show(Context.Current.GetResString("Application.ExceptionMessage"), Application.ProductName + " v" + Application.ProductVersion, MessageBoxButtons.OK, MessageBoxIcon.Error);
			// The exception is logged first, and the application exits only after the user
			// dismisses the message.
			Application.Exit();
		}
	}
}
