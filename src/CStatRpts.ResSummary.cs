/*
 * Builds two XML report documents from multi-part database queries. xmlRptResSummary loads the
 * RptResSummary query, fills its placeholders by text replacement and splits it on '~'. It takes
 * header fields from the first part's single row, then appends per-date groups, activities, extras
 * and meals (for ACTIVITY lines only) and operation remarks under one root. xmlRptMarketingMgr
 * does the same with the Marketing query: it turns status counts into Table elements for the whole
 * item, then adds raw rows and one Clerk element per clerk with that clerk's own counts. Both
 * return the document's OuterXml string.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;

using EZCommon;
using EZInvoice;


using EZBrain ;
using EZdb ;
using EZResMgr ;
using EZMisc ;


namespace MidaLia
{
	public static partial class CStatRpts
	{

		/// <summary>
		/// Returns an empty string when the first query part yields no rows. Otherwise header
		/// values come from row 0 only, and sections are appended in a fixed order: header fields,
		/// SubItem_GroupByDate rows, Activities, then Extras and Meals when the line type is
		/// ACTIVITY, then sOperationRemark lines.
		/// </summary>
		static public string xmlRptResSummary(CInfoToken Token, CMdb mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eeOrderLineType, string sRptName) 
		{
			string		sMySqlQ		;
			string[]	sMySqlL		;
			DataSet		ds			;
				
			// The stored query text holds several statements separated by '~'. Placeholders are
			// replaced in the whole text before splitting, so every part gets the same values;
			// @bHeadOffice is always 0 here.
			sMySqlQ = mdb.SQLQuery("RptResSummary");
			sMySqlQ = sMySqlQ.Replace("@bHeadOffice", "0");
			sMySqlQ = sMySqlQ.Replace("@iItemId", iItemId.ToString());
			sMySqlQ = sMySqlQ.Replace("@iOrderId", iOrderId.ToString());
			sMySqlQ = sMySqlQ.Replace("@iLineType", ((int)eeOrderLineType).ToString());
			// The split must give at least four parts on the non-empty path, because parts 0, 1
			// and 3 are always read there and part 2 is read for ACTIVITY lines.
			sMySqlL = sMySqlQ.Split(System.Convert.ToChar("~"));

			sMySqlQ = sMySqlL[0] ;
			// Only part 0 runs before the row check; the other parts run only when a header row
			// exists.
			ds = mdb.ds(sMySqlQ) ;

			DateTime	dtStart		;
			DateTime	dtCheckOut	;
			// dtStart and dtCheckOut from this row are reused later, as the dining-room date range
			// and as the fallback date for extras.
			if (ds.Tables[0].Rows.Count > 0)
			{	
				dtStart = System.Convert.ToDateTime(ds.Tables[0].Rows[0]["dtStart"]) ;
				dtCheckOut = System.Convert.ToDateTime(ds.Tables[0].Rows[0]["dtCheckOut"]) ;


				string sValue = "" ;
				XmlDocument	Doc				= new XmlDocument() ;
				XmlDeclaration xmldecl		= Doc.CreateXmlDeclaration("1.0", "utf-8", null);
				XmlElement	elemRoot		;
				XmlElement	elemResHeader	;
				XmlElement	elemSubItem1	;
				XmlElement	elemSubItem2	;
				XmlText		text			;
						
				elemRoot			= Doc.CreateElement("root");
				// DocumentElement is still null here, so InsertBefore appends the declaration to
				// the empty document; root is appended after it and so follows the declaration.
				Doc.InsertBefore(xmldecl, Doc.DocumentElement);
				Doc.AppendChild(elemRoot) ;
				
				elemResHeader		= Doc.CreateElement("sRptName");
				text				= Doc.CreateTextNode(sRptName);
				elemResHeader.AppendChild(text);
				elemRoot.AppendChild(elemResHeader);	

				elemResHeader		= Doc.CreateElement("dtNow");
				// Time comes before date, each in the current culture's short format.
				text				= Doc.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
				elemResHeader.AppendChild(text);
				elemRoot.AppendChild(elemResHeader);	

				elemResHeader		= Doc.CreateElement("iLang");
				text				= Doc.CreateTextNode(((int)(Token.eLang)).ToString());
				elemResHeader.AppendChild(text);
				elemRoot.AppendChild(elemResHeader);	

				elemResHeader		= Doc.CreateElement("iOrderType");
				text				= Doc.CreateTextNode(((int)(eeOrderLineType)).ToString());
				elemResHeader.AppendChild(text);
				elemRoot.AppendChild(elemResHeader);	

				// Each column of the first row becomes a root child named after the column, so
				// column names must be valid XML names or CreateElement throws.
				for (int x = 0 ; x < ds.Tables[0].Columns.Count ; x++)
				{
					if (ds.Tables[0].Columns[x].DataType == typeof(DateTime))
					{
						// This default stays in place when conversion throws, for example on a
						// DBNull cell, because the empty catch swallows the exception; such a cell
						// prints as the default's short date.
						DateTime dt = System.Convert.ToDateTime("2001-01-01") ;
						
						try
						{
							dt = System.Convert.ToDateTime(ds.Tables[0].Rows[0][x]) ;
						}
						catch
						{
						}

						// DateTime columns are written as the short date only, dropping any time
						// part.
						sValue = dt.ToShortDateString() ;
					}
					else
					{
						// Other columns use ToString, so a DBNull cell becomes an empty string.
						sValue = ds.Tables[0].Rows[0][x].ToString() ;
					}

					elemResHeader		= Doc.CreateElement(ds.Tables[0].Columns[x].ColumnName);
					text				= Doc.CreateTextNode(sValue);
					elemResHeader.AppendChild(text);
					elemRoot.AppendChild(elemResHeader);	
				}

				// The ReservationForm query is split the same way and only its fifth part (index
				// 4) is used. Placeholders must be replaced before the split so that part gets
				// them.
				sMySqlQ = mdb.SQLQuery("ReservationForm");
				sMySqlQ = sMySqlQ.Replace("@iLineType", ((int)eeOrderLineType).ToString());
				sMySqlQ = sMySqlQ.Replace("@iItemId", iItemId.ToString());
				sMySqlQ = sMySqlQ.Replace("@iOrderId", iOrderId.ToString());
				sMySqlQ = sMySqlQ.Replace("@iLang", Token.iLang.ToString());
				sMySqlQ = sMySqlQ.Split(System.Convert.ToChar("~"))[4] ;
				// Every occurrence of SELECT in the part gets the three extra columns. Style 103
				// is dd/mm/yyyy. For a range from day D to day D+2, dtCheckout is D+3 and iNights
				// is 2 + 1 = 3.
				sMySqlQ = sMySqlQ.Replace("SELECT", "SELECT CONVERT(nvarchar(30), R.dtStart, 103) as sdtStart, CONVERT(nvarchar(30), dateadd(d, 1, R.dtEnd), 103) as dtCheckout, datediff(d, R.dtStart, R.dtEnd) + 1 as iNights, ");
				// R.dtStart and R.dtEnd are prepended to the grouping so the added date
				// expressions are valid in the grouped select; every GROUP BY in the part is
				// rewritten.
				sMySqlQ = sMySqlQ.Replace("GROUP BY", "GROUP BY R.dtStart, R.dtEnd, ");
				ds = mdb.ds(sMySqlQ) ;
				// Each row becomes one SubItem_GroupByDate element with one child per column
				// holding the cell's ToString text.
				for (int x = 0 ; x < ds.Tables[0].Rows.Count ; x++)
				{
					elemResHeader		= Doc.CreateElement("SubItem_GroupByDate");
					elemRoot.AppendChild(elemResHeader);	
					for (int i = 0 ; i < ds.Tables[0].Columns.Count ; i++)
					{
						elemSubItem1		= Doc.CreateElement(ds.Tables[0].Columns[i].ColumnName);
						text				= Doc.CreateTextNode(ds.Tables[0].Rows[x][i].ToString());
						elemSubItem1.AppendChild(text);
						elemResHeader.AppendChild(elemSubItem1);	
					}
				}


				// action1
				sMySqlQ = sMySqlL[1] ;
				// Part 1 is the activities query. The Activities section is created only when it
				// returns rows, and each row becomes an Activity element with one child per
				// column.
				ds = mdb.ds(sMySqlQ) ;

				if (ds.Tables[0].Rows.Count > 0)
				{	
					elemSubItem1		= Doc.CreateElement("Activities");
					elemRoot.AppendChild(elemSubItem1);	

					for (int x = 0 ; x < ds.Tables[0].Rows.Count ; x++)
					{
						elemSubItem2		= Doc.CreateElement("Activity");
						elemSubItem1.AppendChild(elemSubItem2);

						for (int i = 0 ; i < ds.Tables[0].Columns.Count ; i++)
						{
							elemResHeader		= Doc.CreateElement(ds.Tables[0].Columns[i].ColumnName);
							text				= Doc.CreateTextNode(ds.Tables[0].Rows[x][i].ToString());
							elemResHeader.AppendChild(text);
							elemSubItem2.AppendChild(elemResHeader);
						}
					}
				}		
				// extras
				if (eeOrderLineType == eOrderLineType_t.ACTIVITY) 
				{
					sMySqlQ = sMySqlL[2] ;
					ds = mdb.ds(sMySqlQ) ;

					if (ds.Tables[0].Rows.Count > 0)
					{	
						elemSubItem1		= Doc.CreateElement("Extras");
						elemRoot.AppendChild(elemSubItem1);	

						for (int x = 0 ; x < ds.Tables[0].Rows.Count ; x++)
						{
							elemSubItem2		= Doc.CreateElement("Extra");
							elemSubItem1.AppendChild(elemSubItem2);

							for (int i = 0 ; i < ds.Tables[0].Columns.Count ; i++)
							{
								if (ds.Tables[0].Columns[i].DataType == typeof(DateTime))
								{
									DateTime dt = System.Convert.ToDateTime("2001-01-01") ;
						
									try
									{
										// Here the cell is converted through its string form. A
										// DBNull cell gives an empty string, which fails to
										// convert and keeps the default.
										dt = System.Convert.ToDateTime(ds.Tables[0].Rows[x][i].ToString()) ;
									}
									catch
									{
									}

									// Either fixed date, whether it came from a failed conversion
									// or was stored in the row, is replaced by the header row's
									// dtStart.
									if ((dt == System.Convert.ToDateTime("2001-01-01")) || (dt == System.Convert.ToDateTime("2000-01-01")))
										sValue = dtStart.ToShortDateString() ;
									else
										sValue = dt.ToShortDateString() ;
								}
								else
								{
									sValue = ds.Tables[0].Rows[x][i].ToString() ;
								}

								elemResHeader		= Doc.CreateElement(ds.Tables[0].Columns[i].ColumnName);
								text				= Doc.CreateTextNode(sValue);
								elemResHeader.AppendChild(text);
								elemSubItem2.AppendChild(elemResHeader);
							}
						}
					}		




					// meal list
					CDinningRoomRpt2			o							;


					// The dining-room report reads through a new CDBInterface built over the same
					// mdb.
					var dbInt = new EZdb.CDBInterface(mdb);
					o							= new CDinningRoomRpt2(dbInt);
					// The item comes from Token.iItemId, not the iItemId parameter. When dtStart
					// equals dtCheckOut, the range end is moved one day later so the range spans
					// at least one day.
					o.Init(Token.iItemId, Token.eLang,
						eDinningRoomGroupBy_t.MEATLTYPE, dtStart, 
						dtStart == dtCheckOut ? dtCheckOut.AddDays(1) : dtCheckOut) ;

					// The first argument is true only when iOrderId is positive.
					o.Fill((iOrderId > 0), iOrderId, false,0, "RptResSummary") ;		
					// The dining-room report is returned as an XML string and parsed back below to
					// extract per-day meal counts.
					string sXml = o.GetXml(sRptName, Token.eLang) ;
					try
					{

						// These are parallel lists: index i of MealsDates, MealNames, Adults,
						// Childs and Infants describes one meal row. MealList holds the meal names
						// in document order.
						ArrayList	MealsDates		= new ArrayList()	;
						ArrayList	MealNames		= new ArrayList()	;
						ArrayList	Adults			= new ArrayList()	;
						ArrayList	Childs			= new ArrayList()	;
						ArrayList	Infants			= new ArrayList()	;
						ArrayList	MealList		= new ArrayList()	;


						// dtDate holds the most recent dtDate element seen among the DayDevide
						// children, so each Room's meals take the date that precedes them.
						DateTime dtDate = System.Convert.ToDateTime("2001-01-01") ;

						XmlDocument	Doc1			= new XmlDocument()	;
						// Any exception from parsing or walking this document is caught below. In
						// that case the report is still returned, without a Meals section.
						Doc1.LoadXml(sXml);
		
		
						// The second top-level node is taken as the report root. If only one
						// top-level node exists, shortinfo becomes null and the catch ends meal
						// parsing.
						XmlNode shortinfo = Doc1.FirstChild;
						shortinfo = shortinfo.NextSibling;
						if (shortinfo.HasChildNodes)
						{
							XmlNode childnode;

							for (childnode = shortinfo.FirstChild; childnode != null; childnode = childnode.NextSibling)
							{
								if (childnode.Name == "MealsList")
								{
									for(XmlNode node = childnode.FirstChild; node != null; node = node.NextSibling)
									{
										// Each meal's name is the text of its first child. Order
										// matters, because meals are later matched to these names
										// by position.
										string str = node.FirstChild.InnerText.ToString();//name
										MealList.Add(str);
							
									}
								}
								else if (childnode.Name == "DayDevide")
								{
									for (XmlNode DayDevide = childnode.FirstChild; DayDevide != null; DayDevide = DayDevide.NextSibling)
									{
										if (DayDevide.Name == "dtDate")
										{
											// The date text is converted with the current culture,
											// and a failure ends meal parsing through the catch.
											dtDate = System.Convert.ToDateTime(DayDevide.InnerText.ToString()) ;
										}
										else if (DayDevide.Name == "Room" )
										{
											for (XmlNode Room = DayDevide.FirstChild; Room != null; Room = Room.NextSibling)
											{
												if (Room.Name == "Meals")
												{
													int iMealName = 0 ;
													// iMealName counts Meals children in order and
													// serves as a 1-based index into MealList, so the
													// k-th meal under a room gets the k-th name from
													// MealsList.
													for (XmlNode Meals = Room.FirstChild; Meals != null; Meals = Meals.NextSibling)
													{
														iMealName++ ;
														XmlNode subchild = Meals.FirstChild;
														int iAdults = 0;
														int iChilds = 0;
														int iInfants = 0;
														for (; subchild != null; subchild = subchild.NextSibling)
														{
											
															if (subchild.Name == "iAdults")
															{
																// A missing iAdults, iChilds or iInfants child
																// leaves that count at 0.
																iAdults = System.Convert.ToInt32(subchild.InnerText.ToString());
															}
															else if (subchild.Name == "iChilds")
															{
																iChilds = System.Convert.ToInt32(subchild.InnerText.ToString());
															}
															else if (subchild.Name == "iInfants")
															{
																iInfants = System.Convert.ToInt32(subchild.InnerText.ToString());
															}
														}
										
						
														// A meal is listed only when it has adults or
														// children. For example, iAdults 0, iChilds 0 and
														// iInfants 2 is skipped.
														if (iAdults > 0 || iChilds > 0)
														{
															MealsDates.Add(dtDate.ToShortDateString()) ;
															// If a room has more Meals entries than MealsList
															// has names, this index throws and the catch drops
															// the whole Meals section.
															MealNames.Add(MealList[iMealName - 1]) ;
															Adults.Add(iAdults) ;
															Childs.Add(iChilds) ;
															Infants.Add(iInfants) ;
														}
													}
												}
											}
										}
									}
								}
							}
						}

						// Infants are collected, but each Meal element gets only the name, date,
						// adults and children.
						if (MealsDates.Count > 0)
						{
							elemSubItem1		= Doc.CreateElement("Meals");
							elemRoot.AppendChild(elemSubItem1);	


							for (int i = 0; i < MealsDates.Count; i++)
							{

								elemSubItem2		= Doc.CreateElement("Meal");
								elemSubItem1.AppendChild(elemSubItem2);	


								elemResHeader		= Doc.CreateElement("sMealName");
								text				= Doc.CreateTextNode(MealNames[i].ToString());
								elemResHeader.AppendChild(text);
								elemSubItem2.AppendChild(elemResHeader);	

								elemResHeader		= Doc.CreateElement("dtDate");
								text				= Doc.CreateTextNode(MealsDates[i].ToString());
								elemResHeader.AppendChild(text);
								elemSubItem2.AppendChild(elemResHeader);	


								elemResHeader		= Doc.CreateElement("iAdults");
								text				= Doc.CreateTextNode(Adults[i].ToString());
								elemResHeader.AppendChild(text);
								elemSubItem2.AppendChild(elemResHeader);	

								elemResHeader		= Doc.CreateElement("iChilds");
								text				= Doc.CreateTextNode(Childs[i].ToString());
								elemResHeader.AppendChild(text);
								elemSubItem2.AppendChild(elemResHeader);	
							}
						}


					}
					catch (System.Exception)
					{
					}

					try
					{
						mdb.bKeepConnOpen = true;
					}
					catch
					{
					}
					finally
					{
						mdb.bKeepConnOpen = false;
					}
				}



				// operation vsiits
				sMySqlQ = sMySqlL[3] ;
				// Part 3 runs for every line type, and its first cell is the remarks text.
				ds = mdb.ds(sMySqlQ) ;
				// A missing table or row, or any other failure reading the cell, leaves the
				// remarks empty.
				try
				{
					sValue = ds.Tables[0].Rows[0][0].ToString() ;
				}
				catch
				{
					sValue = "";
				}
				
				// Newlines become '~', so the split gives one entry per line; any '~' already in
				// the text also splits. For example, "a\nb" gives Lines "a" and "b", and CRLF text
				// leaves a trailing '\r' on each line.
				sValue = sValue.Replace("\n", "~") ;
				string[] sRemarksL = sValue.Split(System.Convert.ToChar("~"));
				// Split returns at least one element, so empty remarks still produce one
				// sOperationRemark with an empty Line.
				if ((sRemarksL != null) && (sRemarksL.Length > 0))
				{
					for (int x = 0 ; x < sRemarksL.Length ; x++)
					{
						// Each line gets its own sOperationRemark wrapper holding a single Line
						// element.
						elemSubItem2		= Doc.CreateElement("sOperationRemark");
						elemRoot.AppendChild(elemSubItem2);	

						elemSubItem1		= Doc.CreateElement("Line");
						text				= Doc.CreateTextNode(sRemarksL[x]);
						elemSubItem1.AppendChild(text);
						elemSubItem2.AppendChild(elemSubItem1);	
					}
				}
				
				return Doc.OuterXml;
			}
			
			return("");

		}
		static public string xmlRptMarketingMgr(CInfoToken Token, CMdb mdb, bool bHeadOffice, Int16 iItemId, string sRptName, DateTime dtStart, DateTime dtEnd) 
		{
			string		sMySqlQ		;
			string[]	sMySqlL		;
			DataSet		ds			;
			
			sMySqlQ = mdb.SQLQuery("Marketing");
			// @bHeadOffice becomes the text 1 or 0. The dates are written as yyyy-MM-dd into the
			// SQL text.
			sMySqlQ = sMySqlQ.Replace("@bHeadOffice", bHeadOffice ? "1": "0");
			sMySqlQ = sMySqlQ.Replace("@iItemId", iItemId.ToString());
			sMySqlQ = sMySqlQ.Replace("@iItemId", iItemId.ToString());
			sMySqlQ = sMySqlQ.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
			// AddDays(0) leaves dtEnd unchanged, so the given end day is used as is.
			sMySqlQ = sMySqlQ.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
			sMySqlL = sMySqlQ.Split(System.Convert.ToChar("~"));

			XmlDocument	Doc				= new XmlDocument() ;
			XmlDeclaration xmldecl		= Doc.CreateXmlDeclaration("1.0", "utf-8", null);
			XmlElement	elemRoot		;
			XmlElement	elemRow			= null;
			XmlElement	elemCol			= null;
			XmlElement	elemClerk		= null;
			XmlText		text			;

					
			elemRoot			= Doc.CreateElement("root");
			Doc.InsertBefore(xmldecl, Doc.DocumentElement);
			Doc.AppendChild(elemRoot) ;
				
			elemRow		= Doc.CreateElement("sRptName");
			text				= Doc.CreateTextNode(sRptName);
			elemRow.AppendChild(text);
			elemRoot.AppendChild(elemRow);	

			elemRow		= Doc.CreateElement("dtNow");
			text				= Doc.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
			elemRow.AppendChild(text);
			elemRoot.AppendChild(elemRow);	

			elemRow		= Doc.CreateElement("iLang");
			text				= Doc.CreateTextNode(((int)Token.eLang).ToString());
			elemRow.AppendChild(text);
			elemRoot.AppendChild(elemRow);	
			{

				// Counts are read from part 6 and keyed by the sDesc value '0', '1', '2' or '-11'.
				// Any other value is ignored, a missing one leaves its count at 0, and a repeated
				// one keeps the last row's count.
				int iClientGo = 0;
				int iClientConfirmed = 0;
				int iClientWaiting = 0;
				int iClientResGo = 0;
				int iClientResPreBook = 0;


				// Clerk id 0 is substituted to get the item-wide counts.
				sMySqlQ = sMySqlL[6].Replace("@iClerkId", "0") ;

				ds = mdb.ds(sMySqlQ) ;
				for (int x = 0 ; x < ds.Tables[0].Rows.Count ; x++) 
				{
					switch (ds.Tables[0].Rows[x]["sDesc"].ToString())
					{
						case "0":
							iClientGo = System.Convert.ToInt32(ds.Tables[0].Rows[x]["iCount"]) ;
							break ;
						case "1":
							iClientConfirmed = System.Convert.ToInt32(ds.Tables[0].Rows[x]["iCount"]) ;
							break ;
						case "2":
							iClientWaiting = System.Convert.ToInt32(ds.Tables[0].Rows[x]["iCount"]) ;
							break ;
						case "-11":
							iClientResPreBook = System.Convert.ToInt32(ds.Tables[0].Rows[x]["iCount"]) ;
							break ;

					}
				}
				// After these two lines, iClientGo includes the pre-booked count and iClientResGo
				// equals the original '0' count. For example, '0' = 5 and '-11' = 2 give iClientGo
				// 7 and iClientResGo 5.
				iClientGo += iClientResPreBook;
				iClientResGo = iClientGo - iClientResPreBook;

				// Each positive count adds a Table with five children. iStatus is a fixed code per
				// kind (90, 91, 0, 1, 2 in the order written) and sDesc is a label translated into
				// the token's language.
				if (iClientResGo > 0)
				{
					elemCol			= Doc.CreateElement("Table");
					elemRoot.AppendChild(elemCol);

					elemRow			= Doc.CreateElement("bMarketing");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
			
					elemRow		= Doc.CreateElement("iItemId");
					text				= Doc.CreateTextNode(iItemId.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iStatus");
					text				= Doc.CreateTextNode("90");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("sDesc");
					text				= Doc.CreateTextNode(mdb.Translate("DirectlReservation", Token.eLang));
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iCount");
					text				= Doc.CreateTextNode(iClientResGo.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
				}

				if (iClientResPreBook > 0)
				{
					elemCol			= Doc.CreateElement("Table");
					elemRoot.AppendChild(elemCol);

					elemRow			= Doc.CreateElement("bMarketing");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
			
					elemRow		= Doc.CreateElement("iItemId");
					text				= Doc.CreateTextNode(iItemId.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iStatus");
					text				= Doc.CreateTextNode("91");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("sDesc");
					text				= Doc.CreateTextNode(mdb.Translate("Reservations", Token.eLang) + " " + mdb.Translate("Based on", Token.eLang) + " " + mdb.Translate("Quotation", Token.eLang));
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iCount");
					text				= Doc.CreateTextNode(iClientResPreBook.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
				}

				if (iClientGo > 0)
				{
					elemCol			= Doc.CreateElement("Table");
					elemRoot.AppendChild(elemCol);

					elemRow			= Doc.CreateElement("bMarketing");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
			
					elemRow		= Doc.CreateElement("iItemId");
					text				= Doc.CreateTextNode(iItemId.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iStatus");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("sDesc");
					text				= Doc.CreateTextNode(mdb.Translate("Reservations", Token.eLang));
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iCount");
					text				= Doc.CreateTextNode(iClientGo.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
				}

				if (iClientConfirmed > 0)
				{
					elemCol			= Doc.CreateElement("Table");
					elemRoot.AppendChild(elemCol);

					elemRow			= Doc.CreateElement("bMarketing");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
			
					elemRow		= Doc.CreateElement("iItemId");
					text				= Doc.CreateTextNode(iItemId.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iStatus");
					text				= Doc.CreateTextNode("1");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("sDesc");
					text				= Doc.CreateTextNode(mdb.Translate("Quotation", Token.eLang));
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iCount");
					text				= Doc.CreateTextNode(iClientConfirmed.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
				}

				if (iClientWaiting > 0)
				{
					elemCol			= Doc.CreateElement("Table");
					elemRoot.AppendChild(elemCol);
				
					elemRow			= Doc.CreateElement("bMarketing");
					text				= Doc.CreateTextNode("0");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
			
					elemRow		= Doc.CreateElement("iItemId");
					text				= Doc.CreateTextNode(iItemId.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iStatus");
					text				= Doc.CreateTextNode("2");
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("sDesc");
					text				= Doc.CreateTextNode(mdb.Translate("WaitingList", Token.eLang));
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	

					elemRow		= Doc.CreateElement("iCount");
					text				= Doc.CreateTextNode(iClientWaiting.ToString());
					elemRow.AppendChild(text);
					elemCol.AppendChild(elemRow);	
				}


				{

					// Every row of part 3 becomes a Table under root, with one child per column
					// named after that column.
					sMySqlQ = sMySqlL[3] ;
					ds = mdb.ds(sMySqlQ) ;
					for (int i = 0 ; i < ds.Tables[0].Rows.Count ; i++) 
					{
						elemCol			= Doc.CreateElement("Table");
						elemRoot.AppendChild(elemCol);
				
						for (int x = 0 ; x < ds.Tables[0].Columns.Count ; x++)
						{
							elemRow		= Doc.CreateElement(ds.Tables[0].Columns[x].ColumnName);
							text				= Doc.CreateTextNode(ds.Tables[0].Rows[i][x].ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}
					}
				}


				// clerkList
				sMySqlQ = sMySqlL[5] ;
				// Part 5 lists clerk rows. A new Clerk element starts whenever iClerkId differs
				// from the previous row's, so the rows must be ordered by clerk for each clerk to
				// appear only once.
				ds = mdb.ds(sMySqlQ) ;
				int iClerkId = 0 ;
				
				for (int x = 0 ; x < ds.Tables[0].Rows.Count ; x++)
				{
					// elemClerk is null only before the first row. This forces a Clerk for that
					// row even when its id is 0 and matches the initial iClerkId.
					if ((iClerkId != System.Convert.ToInt32(ds.Tables[0].Rows[x]["iClerkId"])) || (elemClerk == null))
					{
						elemClerk			= Doc.CreateElement("Clerk");
						elemRoot.AppendChild(elemClerk);	

						elemRow		= Doc.CreateElement("iClerkId");
						text				= Doc.CreateTextNode(ds.Tables[0].Rows[x]["iClerkId"].ToString());
						elemRow.AppendChild(text);
						elemClerk.AppendChild(elemRow);	

						elemRow		= Doc.CreateElement("sClerkName");
						text				= Doc.CreateTextNode(ds.Tables[0].Rows[x]["sClerkName"].ToString());
						elemRow.AppendChild(text);
						elemClerk.AppendChild(elemRow);	



						iClerkId = System.Convert.ToInt32(ds.Tables[0].Rows[x]["iClerkId"]);

						// Part 6 is re-run with this clerk's id. All counts are reset first so
						// values from the item-wide pass or the previous clerk don't carry over.
						sMySqlQ = sMySqlL[6].Replace("@iClerkId", iClerkId.ToString()) ;
						iClientGo = 0;
						iClientResGo = 0;
						iClientWaiting = 0;
						iClientConfirmed = 0;
						iClientResPreBook = 0;


						DataSet dsClerkCount = mdb.ds(sMySqlQ) ;

						for (int i = 0 ; i < dsClerkCount.Tables[0].Rows.Count ; i++) 
						{
							switch (dsClerkCount.Tables[0].Rows[i]["sDesc"].ToString())
							{
								case "0":
									iClientGo = System.Convert.ToInt32(dsClerkCount.Tables[0].Rows[i]["iCount"]);
									break;
								case "1":
									iClientConfirmed = System.Convert.ToInt32(dsClerkCount.Tables[0].Rows[i]["iCount"]);
									break;
								case "2":
									iClientWaiting = System.Convert.ToInt32(dsClerkCount.Tables[0].Rows[i]["iCount"]);
									break;
								case "-11":
									iClientResPreBook = System.Convert.ToInt32(dsClerkCount.Tables[0].Rows[i]["iCount"]);
									break;
							}
						}
						// This applies the same adjustment as the item-wide pass: pre-booked rows
						// are folded into iClientGo, and iClientResGo is recovered as the original
						// '0' count.
						iClientGo += iClientResPreBook;
						iClientResGo = iClientGo - iClientResPreBook;
						// Per-clerk Tables are written in the order iClientGo, iClientResGo,
						// iClientResPreBook, iClientConfirmed, iClientWaiting, each only when
						// positive. Every one carries iStatus 1.
						if (iClientGo > 0)
						{
							elemCol			= Doc.CreateElement("Table");
							elemClerk.AppendChild(elemCol);

							elemRow			= Doc.CreateElement("bMarketing");
							text				= Doc.CreateTextNode("0");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
			
							elemRow		= Doc.CreateElement("iItemId");
							text				= Doc.CreateTextNode(iItemId.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iStatus");
							text				= Doc.CreateTextNode("1");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("sDesc");
							text				= Doc.CreateTextNode(mdb.Translate("Reservations", Token.eLang));
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iCount");
							text				= Doc.CreateTextNode(iClientGo.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}


						if (iClientResGo > 0)
						{
							elemCol			= Doc.CreateElement("Table");
							elemClerk.AppendChild(elemCol);

							elemRow			= Doc.CreateElement("bMarketing");
							text				= Doc.CreateTextNode("0");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
			
							elemRow		= Doc.CreateElement("iItemId");
							text				= Doc.CreateTextNode(iItemId.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iStatus");
							text				= Doc.CreateTextNode("1");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("sDesc");
							text				= Doc.CreateTextNode(mdb.Translate("DirectlReservation", Token.eLang));
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iCount");
							text				= Doc.CreateTextNode(iClientResGo.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}

						if (iClientResPreBook > 0)
						{
							elemCol			= Doc.CreateElement("Table");
							elemClerk.AppendChild(elemCol);

							elemRow			= Doc.CreateElement("bMarketing");
							text				= Doc.CreateTextNode("0");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
			
							elemRow		= Doc.CreateElement("iItemId");
							text				= Doc.CreateTextNode(iItemId.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iStatus");
							text				= Doc.CreateTextNode("1");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("sDesc");
							text				= Doc.CreateTextNode(mdb.Translate("Reservations", Token.eLang) + " " + mdb.Translate("Based on", Token.eLang) + " " + mdb.Translate("Quotation", Token.eLang));
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iCount");
							text				= Doc.CreateTextNode(iClientResPreBook.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}


						if (iClientConfirmed > 0)
						{
							elemCol			= Doc.CreateElement("Table");
							elemClerk.AppendChild(elemCol);

							elemRow			= Doc.CreateElement("bMarketing");
							text				= Doc.CreateTextNode("0");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
			
							elemRow		= Doc.CreateElement("iItemId");
							text				= Doc.CreateTextNode(iItemId.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iStatus");
							text				= Doc.CreateTextNode("1");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("sDesc");
							text				= Doc.CreateTextNode(mdb.Translate("Quotation", Token.eLang));
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iCount");
							text				= Doc.CreateTextNode(iClientConfirmed.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}

						if (iClientWaiting > 0)
						{
							elemCol			= Doc.CreateElement("Table");
							elemClerk.AppendChild(elemCol);
				
							elemRow			= Doc.CreateElement("bMarketing");
							text				= Doc.CreateTextNode("0");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
			
							elemRow		= Doc.CreateElement("iItemId");
							text				= Doc.CreateTextNode(iItemId.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iStatus");
							text				= Doc.CreateTextNode("1");
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("sDesc");
							text				= Doc.CreateTextNode(mdb.Translate("WaitingList", Token.eLang));
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	

							elemRow		= Doc.CreateElement("iCount");
							text				= Doc.CreateTextNode(iClientWaiting.ToString());
							elemRow.AppendChild(text);
							elemCol.AppendChild(elemRow);	
						}

					}




					// After any count Tables, every part-5 row adds a Table of its columns to the
					// current Clerk. A clerk spanning three rows gets three such Tables, with
					// counts written only on the first.
					elemCol			= Doc.CreateElement("Table");
					elemClerk.AppendChild(elemCol);
				
					for (int i = 0 ; i < ds.Tables[0].Columns.Count ; i++)
					{
						elemRow		= Doc.CreateElement(ds.Tables[0].Columns[i].ColumnName);
						text				= Doc.CreateTextNode(ds.Tables[0].Rows[x][i].ToString());
						elemRow.AppendChild(text);
						elemCol.AppendChild(elemRow);	
					}
				}	
			}

			// The document is returned even when every query is empty; root then holds only the
			// three header elements.
			return Doc.OuterXml;
		}





	}
}
