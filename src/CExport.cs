/*
 * Exports a report's DataSet to a file in a folder the user picks with a folder dialog, either as
 * semicolon-separated text or as the DataSet's XML. Each export method builds the path from the
 * selected folder, a backslash, the report name and an extension, and overwrites any existing file
 * as UTF-8. Any exception is logged through CLogger, and then one of two localized messages from
 * _Settings.mdb is shown in the token's language. The settings object given to the constructor
 * supplies both the token and that message source.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    class CExport
    {
        /// <summary>
        /// Held only to reach the token and the message lookup used for the result dialogs.
        /// </summary>
        private CSettings _Settings;

        public CExport(CSettings a_Settings)
        {
            _Settings = a_Settings;
        }

        public void ToXls(string sRptName, DataSet ds) {
        }

        public void ToTxt(string sRptName, DataSet ds)   {
            // Stays true unless writing throws, so a null or table-less DataSet writes no file but
            // still leads to the success message.
            bool bRitz = true;
            DataRow dr;
            string sRow;
            string sFileName = sRptName + ".txt";
            string sDir = "";
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // Cancelling the dialog returns at once, with no file written and no message shown.
            if (dlg.ShowDialog() == DialogResult.OK) {
                sDir = dlg.SelectedPath;
            } else {
                return;
            }
            sDir += "\\";
            try  {
                if (ds != null && ds.Tables.Count > 0) {
                    using (StreamWriter sw = new StreamWriter(sDir + sFileName, false, Encoding.GetEncoding("UTF-8"))) {
                        // The loop starts at the last index, so only the final table of the
                        // DataSet is written; with three tables, t takes the single value 2.
                        for (int t = ds.Tables.Count - 1; t < ds.Tables.Count; t++) {
                            for (int r = 0; r < ds.Tables[t].Rows.Count; r++) {
                                sRow = "";
                                dr =  ds.Tables[t].Rows[r];
                                for (int c = 0; c < ds.Tables[t].Columns.Count; c++)      {
                                    // A separator is added only once sRow already holds text, and
                                    // values are written as ToString gives them, without quoting.
                                    if (sRow.Length > 0) {
                                        sRow += ";";      
                                    }
                                    sRow += dr[c].ToString();
                                }
                                sw.WriteLine(sRow);
                            }
                        }
                        sw.Flush();
                        sw.Close();
                    }
                }
            } catch (Exception ex)      {
                CLogger.LogErr("ToXls", ex);
                bRitz = false;
            }
            if (bRitz) {
                // Message 88 holds an @DirPath placeholder, which is replaced with the chosen
                // folder, trailing backslash included.
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(88, _Settings.Token.eLang).Replace("@DirPath", sDir), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } else {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        public void ToXML(string sRptName, DataSet ds)
        {
            bool bRitz = true;
            string sLn;
            string sFileName = sRptName + ".xml";
            string sDir = "";
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                sDir = dlg.SelectedPath;
            }
            else
            {
                return;
            }
            sDir += "\\";
            try
            {
                if (ds != null && ds.Tables.Count > 0)
                {
                    using (StreamWriter sw = new StreamWriter(sDir + sFileName, false, Encoding.GetEncoding("UTF-8")))
                    {
                        // GetXml returns the data of every table as one XML string, without the
                        // schema.
                        sLn = ds.GetXml();
                        sw.WriteLine(sLn);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("ToXls", ex);
                bRitz = false;
            }
            if (bRitz)
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(88, _Settings.Token.eLang).Replace("@DirPath", sDir), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
      }
	}
}
