/*
 * Starts the application: creates frmMain and runs its message loop, unless the form was disposed
 * during construction.
 */
using System;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for clsMain.
	/// </summary>
	class clsMain
	{

		[STAThread]
		static void Main() 
		{
			frmMain objMain = new Caltatec.SPGenerator.frmMain();
			if (objMain.IsDisposed == false)
			{
				Application.Run(objMain);
			}
		}
	}
}
