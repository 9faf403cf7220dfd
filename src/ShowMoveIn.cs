/*
 * Reads a fixed-width movein export from a configured directory and shows it as an HTML report.
 * Run drives the steps in order and stops at the first failure. LoadArrays parses the movein.prm
 * layout into parallel field lists, and CreateTmpTable builds a tmpMoveIn table with one column
 * per field. LoadTmpTable then cuts each data line into those fields and collects CMoveInLine
 * objects and running totals, and Xml turns them into the dataset that an XSL file renders. The
 * field lists and the line list are shared instance state, so LoadArrays must run first. The file
 * also holds an income-account lookup and report data classes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

using EZCommon;
using EZMisc;
using EZdb;
using EZMiscForms;
using EZResMgr;

namespace MidaLia
{
	public class CShowMoveIn
	{
		private string _sFilesDir;
		private CInfoToken _Token;
		private CMdb _mdb;
		/// <summary>
		/// The five field lists are parallel: index k in each describes the same field k, in the
		/// order the field appears in the prm file.
		/// </summary>
		private ArrayList _lstFieldLength;
		private ArrayList _lstFieldIndexStart;
		private ArrayList _lstFieldIndexEnd;
		private ArrayList _lstFieldDesc;
		private ArrayList _lstFieldType;
		/// <summary>
		/// Filled by LoadTmpTable with one CMoveInLine per data line, and read by Xml.
		/// </summary>
		private ArrayList _lstMoveInLines;
		/// <summary>
		/// Gets every parsed line through Add and supplies the account totals written under the
		/// Totals element.
		/// </summary>
		private CMoveIn_Totals _Totals = new CMoveIn_Totals();

		public CShowMoveIn(CInfoToken a_Token, CMdb a_mdb)
		{
			_Token = a_Token;
			_mdb = a_mdb;
		}
		public void Run()
		{
			bool bOk;

			string sXml = "";

			//sFile path to read from
            _sFilesDir = _mdb.GetParam(_Token.Item.iInvoiceItemId, "sHashExportDir");
			// When the local flag file exists, a fixed directory replaces the configured export
			// directory.
			if (File.Exists(@"C:\MyFlags\MyStation.txt"))
			{
				_sFilesDir = @"D:\MidaLia\Hash";
			}

			//load arrays from prm file
			bOk = LoadArrays();

			//create tmp table
			if (bOk)
				bOk = CreateTmpTable();

			// Each step runs only if all earlier steps succeeded, so a missing file or a failed
			// table creation stops the report before anything is shown.
			if (bOk)
				bOk = LoadTmpTable();

			if (bOk)
			{
				sXml = Xml();
				
                string sTitle;
                string sXmlXslFileName;

                sTitle = "MoveIn";
                sXmlXslFileName = "MoveIn";

				// The form shows the XML through the movein XSL chosen for the token's language,
				// opens as a non-dialog window and allows spreadsheet export.
				frmSimpleHtml frm = new frmSimpleHtml(_Token);
				frm.sTitle = sTitle;
                frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sXmlXslFileName + ".xsl");
                frm.sXML = sXml;
				frm.LoadHtml(500, 360, _mdb);
				frm.bIsNotDialog = true;
				frm.eType = eSimpleHtml_t.eNone;
				frm.bXlsExport = true;
				frm.Show();
			}
		}
		/// <summary>
		/// Returns false after showing a warning if either the data file or movein.prm is missing.
		/// The data file is only checked for existence here; it is read later by LoadTmpTable.
		/// </summary>
		private bool LoadArrays()
		{
            bool bOk = true;

			_lstFieldDesc = new ArrayList();
			_lstFieldLength = new ArrayList();
			_lstFieldType = new ArrayList();
			_lstFieldIndexStart = new ArrayList();
			_lstFieldIndexEnd = new ArrayList();
			_lstMoveInLines = new ArrayList();

			string sFilePath;
            // The bHashDos parameter picks the data file: movein.dat when it equals "True",
            // otherwise movein.doc.
            if (_mdb.GetParam(_Token.iInvoiceItemId, "bHashDos") == true.ToString())
            {
                sFilePath = _sFilesDir + @"\movein.dat";
            }
            else
            {
                sFilePath = _sFilesDir + @"\movein.doc";

            }
			if (!File.Exists(sFilePath))
			{
                // Message 8 is a template whose @sFileName placeholder is replaced by the missing
                // path.
                string sMsg = _mdb.Msg(8, _Token.eLang);
				sMsg = sMsg.Replace("@sFileName", sFilePath);
				CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			sFilePath = _sFilesDir + @"\movein.prm";
			if (!File.Exists(sFilePath))
			{
                string sMsg = _mdb.Msg(8, _Token.eLang);
				sMsg = sMsg.Replace("@sFileName", sFilePath);
                CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			int i;
			string sLine;
			using (StreamReader sr = File.OpenText(sFilePath))
			{
				i = 0;
				sLine = sr.ReadLine();
				while (sLine != null)
				{
					// The first line of the prm file is skipped, and blank lines are ignored.
					if (i > 0)
					{
						if (sLine.Length > 0)
						{
							// Each layout line is expected as "start end;description...". For
							// example, "5 7;Ref" gives start 5, end 7 and length 3. A line missing
							// the semicolon or either number throws here.
							string[] sVals = sLine.Split(Convert.ToChar(";"));
							_lstFieldDesc.Add(sVals[1]);

							string[] sRange = sVals[0].Split(Convert.ToChar(" "));
							int iStart = Convert.ToInt32(sRange[0]);
							int iEnd = Convert.ToInt32(sRange[1]);
							_lstFieldIndexStart.Add(iStart);
							_lstFieldIndexEnd.Add(iEnd);
							_lstFieldLength.Add(iEnd - iStart + 1);
							// A field is typed Money when "9.2" appears anywhere after the first
							// character of the layout line; otherwise it is a String.
							if (sLine.IndexOf("9.2") > 0)
								_lstFieldType.Add("Money");
							else
								_lstFieldType.Add("String");
						}
					}
					sLine = sr.ReadLine();
					i++;
				}
			}

            return bOk;

		}
		private bool CreateTmpTable()
		{
			string sql = "";
            // The table is dropped first so that each run rebuilds it to match the current layout;
            // the result of the drop is ignored.
            sql = "drop table tmpMoveIn";
            _mdb.ExecuteSQL(sql);
            	
            sql = "Create table tmpMoveIn (";
            for (int i = 0; i < _lstFieldLength.Count; i++)
			{
				sql += (i > 0 ? ", " : "");
				if (_lstFieldType[i].ToString() == "String")
				{
					// Columns are named Field_0, Field_1 and so on by position. A String field
					// gets an nvarchar of its layout length, and a Money field gets a money
					// column.
					sql += "Field_" + i.ToString() + " nvarchar(" + _lstFieldLength[i].ToString() + ")";
				}
				else
				{
					sql += "Field_" + i.ToString() + " money";
				}
			}
            sql += ")";

			return _mdb.ExecuteSQL(sql);
		}
		private bool LoadTmpTable()
		{
			string sLine = "", sql;
            bool bOk = true;
            bool bDos;
            string sVal;
            int i;
			try
			{
                // Same file choice as LoadArrays. The DOS variant is read with code page DOS-862,
                // the other with ISO-8859-8-I.
                bDos = _mdb.GetParam(_Token.iInvoiceItemId, "bHashDos") == true.ToString();
                string sFilePath = _sFilesDir + @"\movein." + (bDos ? "dat" : "doc");
                i = 0;
                using (StreamReader sr = new StreamReader(sFilePath, (bDos ? System.Text.Encoding.GetEncoding("DOS-862") : System.Text.Encoding.GetEncoding("ISO-8859-8-I"))))
                {
				sLine = sr.ReadLine();
				while (sLine != null)
				{
					i++;
					CMoveInLine cMiLine = new CMoveInLine();

					sql = "insert into tmpMoveIn (";
					for (int j = 0; j < _lstFieldLength.Count; j++)
					{
						sql += (j > 0 ? ", " : "");
						sql += "Field_" + j.ToString();
					}
					sql += ") Values (";

					for (int j = 0; j < _lstFieldLength.Count; j++)
					{
						sql += (j > 0 ? ", " : "");
						// Layout start positions are 1-based, so start 5 with length 3 reads
						// Substring(4, 3). A start of 0 or less gives an empty value.
						if (Convert.ToInt32(_lstFieldIndexStart[j]) > 0)
						{
							try
							{
								sVal = sLine.Substring(Convert.ToInt32(_lstFieldIndexStart[j]) - 1, Convert.ToInt32(_lstFieldLength[j]));
							}
							catch
							{
								// When the line is too short for the full field, the rest of the
								// line is taken from the start position on; if the line ends
								// before that position, the value is empty.
								sVal = (sLine.Length >= Convert.ToInt32(_lstFieldIndexStart[j]) - 1) ? sLine.Substring(Convert.ToInt32(_lstFieldIndexStart[j]) - 1) : "";
							}
						}
						else
						{
							sVal = "";
						}

						if (_lstFieldType[j].ToString() == "String")
						{
							// String values are wrapped in tildes rather than quotes, so the quote
							// escaping below does not touch the delimiters.
							sql += @"~" + sVal + "~";
						}
						else
						{
							sql += sVal;
						}

						// The switch maps fields to CMoveInLine by their 1-based position in the
						// layout. Positions 5, 6, 21, 22 and any past 23 are not kept on the line
						// object.
						switch (j + 1)
						{
							case 1:
								cMiLine.sLineCode = sVal;
								break;
							case 2:
								cMiLine.sRef1 = sVal;
								break;
							case 3:
								cMiLine.sRef2 = sVal;
								break;
							case 4:
								try
								{
									// Field 4 is read as DDMMYY and rebuilt as 20YY-MM-DD. Any
									// characters after the sixth are appended to the year part.
									string sDate = "20" + sVal.Substring(4) + "-" + sVal.Substring(2, 2) + "-" + sVal.Substring(0, 2);
									cMiLine.dtRef = Convert.ToDateTime(sDate);
								}
								catch (Exception)
								{ // if invalid data
									// An unparsable date becomes today's date with the time part
									// dropped.
									cMiLine.dtRef = Convert.ToDateTime(DateTime.Now.ToShortDateString());
								}
								break;
							case 7:
								cMiLine.sCurrency = sVal.Trim();
								break;
							case 8:
								cMiLine.sDetails = sVal.Trim();
								break;
							case 9:
								cMiLine.sAccDebit1 = sVal.Trim();
								break;
							case 10:
								cMiLine.sAccDebit2 = sVal.Trim();
								break;
							case 11:
								cMiLine.sAccCredit1 = sVal.Trim();
								break;
							case 12:
								cMiLine.sAccCredit2 = sVal.Trim();
								break;
							case 13:
								try
								{
									cMiLine.cAccDebit1 = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{
									// Unparsable amounts in fields 13 to 16 are set to zero. The
									// foreign amounts and the quantity below keep their previous
									// value when parsing fails.
									cMiLine.cAccDebit1 = 0;
								}
								break;
							case 14:
								try
								{
									cMiLine.cAccDebit2 = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{
									cMiLine.cAccDebit2 = 0;
								}
								break;
							case 15:
								try
								{
									cMiLine.cAccCredit1 = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{
									cMiLine.cAccCredit1 = 0;
								}
								break;
							case 16:
								try
								{
									cMiLine.cAccCredit2 = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{
									cMiLine.cAccCredit2 = 0;
								}
								break;
							case 17:
								try
								{
									cMiLine.cAccDebit1_Forign = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{}
								break;
							case 18:
								try
								{
									cMiLine.cAccDebit2_Forign = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{}
								break;
							case 19:
								try
								{
									cMiLine.cAccCredit1_Forign = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{ }
								break;
							case 20:
								try
								{
									cMiLine.cAccCredit2_Forign = Convert.ToDecimal(sVal.Trim());
								}
								catch
								{ }
								break;
							case 23:
								try
								{
									// The quantity is parsed as a decimal first, so "3.00" gives
									// 3, and then converted to a short.
									cMiLine.iQty = Convert.ToInt16(Convert.ToDecimal(sVal.Trim()));
								}
								catch
								{ }
								break;
						}
					}
					_lstMoveInLines.Add(cMiLine);
					// Totals are accumulated line by line as each line is parsed.
					_Totals.Add(cMiLine);

					sql += ")";
					// Escaping runs in this order: doubled quotes are first collapsed to single
					// quotes, every quote is then doubled, and finally the tildes become quote
					// delimiters. For example, ~O'Neil~ becomes 'O''Neil'.
					sql = sql.Replace("''", "'");
					sql = sql.Replace("'", "''");
					sql = sql.Replace("~", "'");

					sLine = sr.ReadLine();
				}
                }
			}
			catch (Exception ex)
			{
                // Any failure while reading, such as an unknown encoding, is logged, and the
                // method returns false.
                CLogger.LogErr("", ex);
				bOk = false;
			}
			return bOk;
		}
        private string Xml()
        {
            try
            {
                bool bReverse = true;
                // Hebrew reversal defaults to on when the bReverseHeb parameter is absent. When it
                // is present, reversal is on only if it equals "True".
                if (_mdb.GetParam(_Token.iInvoiceItemId, "bReverseHeb") == null)
                    bReverse = true;
                else
                    bReverse = _mdb.GetParam(_Token.iInvoiceItemId, "bReverseHeb") == true.ToString();

                XmlDocument Doc = new XmlDocument();

                XmlDeclaration xmldecl;
                xmldecl = Doc.CreateXmlDeclaration("1.0", "utf-8", null);

                XmlElement root, ele, subroot;
                XmlText text;

                // The root is NewDataSet, with one Table element per line followed by a Totals
                // element, which is the shape the XSL reads.
                root = Doc.CreateElement("NewDataSet");

                Doc.InsertBefore(xmldecl, Doc.DocumentElement);
                Doc.AppendChild(root);


                for (int i = 0; i < _lstMoveInLines.Count; i++)
                {
                    try
                    { 
                    // The Table element is appended before its children, so if one field throws,
                    // that line keeps a partial Table and the loop moves on to the next line.
                    CMoveInLine oLine = (CMoveInLine)_lstMoveInLines[i];
                        
                    ele = Doc.CreateElement("Table");
                    root.AppendChild(ele);

                    subroot = Doc.CreateElement("sLineCode");
                    // Only sLineCode and sDetails pass through CStr.ReverseHeb when reversal is
                    // on.
                    text = Doc.CreateTextNode(bReverse ? CStr.ReverseHeb(oLine.sLineCode) : oLine.sLineCode);
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sRef1");

                    // The two reference fields lose their leading zeros, so "000123" is shown as
                    // "123".
                    text = Doc.CreateTextNode(RemoveLeadingZeros(oLine.sRef1.ToString()));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sRef2");
                    text = Doc.CreateTextNode(RemoveLeadingZeros(oLine.sRef2.ToString()));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("dtRef");
                    text = Doc.CreateTextNode(oLine.dtRef.ToShortDateString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sCurrency");
                    text = Doc.CreateTextNode(oLine.sCurrency.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sDetails");
                    text = Doc.CreateTextNode(bReverse ? CStr.ReverseHeb(oLine.sDetails) : oLine.sDetails);
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sAccDebit1");
                    text = Doc.CreateTextNode(oLine.sAccDebit1.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sAccDebit2");
                    text = Doc.CreateTextNode(oLine.sAccDebit2.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sAccCredit1");
                    text = Doc.CreateTextNode(oLine.sAccCredit1.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("sAccCredit2");
                    text = Doc.CreateTextNode(oLine.sAccCredit2.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccDebit1");
                    text = Doc.CreateTextNode(oLine.cAccDebit1.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccDebit2");
                    text = Doc.CreateTextNode(oLine.cAccDebit2.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccCredit1");
                    text = Doc.CreateTextNode(oLine.cAccCredit1.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccCredit2");
                    text = Doc.CreateTextNode(oLine.cAccCredit2.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccDebit1_Forign");
                    text = Doc.CreateTextNode(oLine.cAccDebit1_Forign.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccDebit2_Forign");
                    text = Doc.CreateTextNode(oLine.cAccDebit2_Forign.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccCredit1_Forign");
                    text = Doc.CreateTextNode(oLine.cAccCredit1_Forign.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAccCredit2_Forign");
                    text = Doc.CreateTextNode(oLine.cAccCredit2_Forign.ToString(""));
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("iQty");
                    text = Doc.CreateTextNode(oLine.iQty.ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);
                    }
                    catch (Exception)
                    {
                    }
                }

                XmlElement oTotals = Doc.CreateElement("Totals");
                root.AppendChild(oTotals);
                // Each Totals row pairs an account from lstsAcc with the amount at the same index
                // in lstcAcc; the loop is bounded by lstcAcc.Count.
                for (int i = 0; i < _Totals.lstcAcc.Count; i++ )
                {
                    ele = Doc.CreateElement("Table");
                    oTotals.AppendChild(ele);

                    subroot = Doc.CreateElement("sAcc");
                    text = Doc.CreateTextNode(_Totals.lstsAcc[i].ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);

                    subroot = Doc.CreateElement("cAcc");
                    text = Doc.CreateTextNode(_Totals.lstcAcc[i].ToString());
                    subroot.AppendChild(text);
                    ele.AppendChild(subroot);
                }
                return Doc.OuterXml;
            }

            catch (Exception ex)
            {
                // A failure outside the per-line loop is logged, and the method returns an empty
                // string.
                CLogger.LogErr("", ex);
                return "";
            }
        }
		/// <summary>
		/// Skips leading '0' characters: "000120" gives "120" and "000" gives "". A null value
		/// throws inside the try and also returns "".
		/// </summary>
		private string RemoveLeadingZeros(string sValue)
		{
			int i = 0;
			try
			{
				while (i < sValue.Length && sValue.Substring(i, 1) == "0")
				{
					i++;
				}
			}
			catch
			{
				return "";
			}
			return sValue.Substring(i);
		}
	}

	public class CAccIncome
	{
		public short iItemId;
		public short iExtraId;
		public string sAccIncome_Extra;
		public string sAccIncome_Extra_Turist;
		public string sProfitCenter_Extra;
		public string sAccIncome_Dept;
		public string sAccIncome_Dept_Turist;
		public string sProfitCenter_Dept;
		public string sAccIncome_SubDept;
		public string sAccIncome_SubDept_Turist;
		public string sProfitCenter_SubDept;
		/// <summary>
		/// Looks for a non-empty income account from the most specific level to the least: extra,
		/// then sub-department, then department. The tourist variant is used at each level when
		/// bClientNoNeedVat is true. Each field that gets checked must be non-null, since its
		/// Length is read. If all three are empty, the result is empty.
		/// </summary>
		public string GetAccIncome(bool bClientNoNeedVat)
		{
			string sAccIncome = "";
			if (bClientNoNeedVat)
			{
				sAccIncome = sAccIncome_Extra_Turist;
			}
			else
			{
				sAccIncome = sAccIncome_Extra;
			}
			if (sAccIncome.Length == 0)
			{
				if (bClientNoNeedVat)
				{
					sAccIncome = sAccIncome_SubDept_Turist;
				}
				else
				{
					sAccIncome = sAccIncome_SubDept;
				}
			}
			if (sAccIncome.Length == 0)
			{
				if (bClientNoNeedVat)
				{
					sAccIncome = sAccIncome_Dept_Turist;
				}
				else
				{
					sAccIncome = sAccIncome_Dept;
				}
			}
			return sAccIncome;
		}
		/// <summary>
		/// Uses the same extra, sub-department, department fallback as GetAccIncome, but has no
		/// tourist variants, so the flag does not change the result.
		/// </summary>
		public string GetProfitCenter(bool bClientNoNeedVat)
		{
			string sProfitCenter = "";
			sProfitCenter = sProfitCenter_Extra;
			if (sProfitCenter.Length == 0)
			{
				sProfitCenter = sProfitCenter_SubDept;
			}
			if (sProfitCenter.Length == 0)
			{
				sProfitCenter = sProfitCenter_Dept;
			}
			return sProfitCenter;
		}
	}

	public class CHashRpt
	{
		public System.Collections.ArrayList lstLines = new System.Collections.ArrayList();
		public void FillTotals()
		{
		}
		public string GetXml()
		{
			return "";
		}
	}
	/// <summary>
	/// One report line per invoice entry. The account amounts are held as strings, unlike the
	/// decimal amounts on CMoveInLine.
	/// </summary>
	public class CHashRptLine
	{
		public EZCommon.eInvoiceType_t eInvoiceType;
		public string sInvoiceId;
		public System.DateTime dtCreated;
		public short iSalesSegment;
		public string sProfitCenter;
		public short iCurrency;
		public string sAccDebit1;
		public string sAccDebit2;
		public string sAccCredit1;
		public string sAccCredit2;
		public string cAccDebit1;
		public string cAccDebit2;
		public string cAccCredit1;
		public string cAccCredit2;
		public System.DateTime dtOrderCreated;
		public short iItemId;
		public int iOrderId;
		public short iQty;
	}
}
