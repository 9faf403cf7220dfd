using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>Writes a report's rows to a file that a spreadsheet opens.</summary>
    public class CFileIO
    {
        /// <summary>
        /// Writes ds's first table as CSV (a line of column names, then a line a row) to sFileName in the folder that the
        /// user picks; gives the folder, or "" where the user picked none or the file could not be written.
        /// </summary>
        public string DsToFileRPT(CInfoToken _Token, CMdb _mdb, string sFileName, DataSet ds)
        {
            string sDir = "";
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() != DialogResult.OK || dlg.SelectedPath == "")
                    return "";
                sDir = dlg.SelectedPath;
            }
            return DsToFile(Path.Combine(sDir, sFileName), ds) ? sDir : "";
        }

        /// <summary>Writes ds's first table as CSV to sPath.</summary>
        public bool DsToFile(string sPath, DataSet ds)
        {
            try
            {
                DataTable tbl = ds.Tables[0];
                StringBuilder sb = new StringBuilder();
                for (int c = 0; c < tbl.Columns.Count; c++)
                    sb.Append((c > 0 ? "," : "") + Field(tbl.Columns[c].ColumnName));
                sb.AppendLine();
                foreach (DataRow dr in tbl.Rows)
                {
                    for (int c = 0; c < tbl.Columns.Count; c++)
                        sb.Append((c > 0 ? "," : "") + Field(Convert.ToString(dr[c])));
                    sb.AppendLine();
                }
                File.WriteAllText(sPath, sb.ToString(), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CFileIO.DsToFile " + sPath, ex);
                return false;
            }
        }

        private static string Field(string s)
        {
            if (s.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) < 0)
                return s;
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
}
