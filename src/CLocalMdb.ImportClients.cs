/*
 * Reads client rows from a fixed XML file and its schema, and turns each row of the dataset's last
 * table into a CClient. Names, phones, e-mail, addresses, dates and status flags are cleaned along
 * the way, with rules that depend on _Token.iItemId. Each named client is then matched against
 * Clients by e-mail, name and phone. In client mode, unmatched clients are sent to the web service
 * in batches of 50, or one by one for one item. For matched clients, some items hand update
 * commands to LogExec instead. Status texts missing from ClientStatusTypes are created through the
 * service as rows are read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace MidaLia
{
    public static partial class CLocalMdb
    {

       
        /// <summary>
        /// Returns true only when every batch sent to the service was accepted and nothing threw.
        /// </summary>
        public static bool ImportClients(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb)
        {
            // ret is also part of the row loop's condition, so a batch that comes back false ends
            // the reading of rows.
            bool ret = true;
            try
            {
                EZdb.CClient oClient;

                    // One service object serves every remote call below: creating status types,
                    // sending clients and creating agents.
                    EZdb.CWebService oWebSvc = new EZdb.CWebService(_Token);

                    oWebSvc.HelloWorldServerPath();


                    string path;


                     // The schema is the file of the same name with .xsd in place of .xml.
                     path = "d:\\temp\\Sheet1.xml";


                    DataSet xmlds = new DataSet();
                    // The schema is read before the data, so the columns get its types and layout.
                    xmlds.ReadXmlSchema(path.Replace(".xml", ".xsd"));
                    xmlds.ReadXml(path);



                    // Country lookups are loaded from a separate XML file on the first row that
                    // names a country, and are reused for every later row.
                    DataSet dsL = null;
                    DataView dvL = null;
                    DataRow row;
                    // The item's status types are queried on the first row that has a status, and
                    // queried again after a new type is created.
                    DataSet dsStatus = null;
                    DataView dvStatus = null;
                    int tblCount = xmlds.Tables.Count;


                    int clientId;

                    // Clients waiting to be sent together. The list is emptied after each batch
                    // and once more after the loop.
                    System.Collections.Generic.List<EZdb.CClient> Clients = new List<EZdb.CClient>();


                    if (xmlds != null)
                    {
                        // Only the dataset's last table is read, one row per client.
                        for (int rec = 0; ret && rec < xmlds.Tables[xmlds.Tables.Count - 1].Rows.Count; rec++)
                        {
                            row = xmlds.Tables[xmlds.Tables.Count - 1].Rows[rec];
                            oClient = new EZdb.CClient(_mdb);


                              string status, sFirstName, sLastName;
               
                            // Every text starts empty, so the Length checks below never meet null.
                            // Every date starts at the year-1900 default, which later steps test
                            // by its Year.
                            oClient.sEmailAdd = oClient.sTel1 = oClient.sTel2 = oClient.sFax = oClient.sAddress = oClient.sRemark = oClient.sRemark2 = oClient.sID =  oClient.sAddress2 = oClient.sZipCode = "";
                            oClient.dtBirth = oClient.dtBirth2 = oClient.dtMarriage = System.Convert.ToDateTime("1900-01-01");
                            oClient.bVIP = oClient.bBlackList = oClient.bNoNewsLetter = oClient.bNoVat  = false;
                            oClient.bActive = true;
                            oClient.iLang = 0;
                            // iFlag starts at 0, and only the gender step adds bits to it.
                            oClient.iFlag = 0;
                            oClient.iCountryId = 0;
                            oClient.iStatus = 0;
                            // The no-newsletter date is stamped with the current time whether or
                            // not the flag ends up set.
                            oClient.dtNoNewsLetter = EZCommon.dt.Now();

                            if (path == "d:\\temp\\WelreDor1.xml")
                            {
                                // iStatus starts at 16 only when the import path is that other
                                // file name; any status bits found below are added on top of it.
                                oClient.iStatus = 16;
                            }

                            status = "";
                            // The whole status step sits in a try with an empty catch, so a
                            // missing column or a failed lookup leaves the client with only the
                            // flags set so far.
                            try
                            {
                                // The loop body runs once, with check equal to 1.
                                for (int check = 1; check < 2; check++)
                                {
                                    // For item 9285 the status comes from sAgentOrCompny, where
                                    // "C" maps to one fixed status text and any other value maps
                                    // to none. Every other item takes sGroup as written.
                                    if (_Token.iItemId == 9285)
                                    {
                                        status = row["sAgentOrCompny"].ToString().Trim();
                                        if (status == "C")
                                        {
                                            status = "חברה";
                                        }
                                        else
                                        {
                                            status = "";
                                        }
                                    }
                                    else
                                    {
                                        status = row["sGroup"].ToString().Trim();
                                    }


                                    if (status != null && status.Length > 0)
                                    {
                                        if (dsStatus == null)
                                        {
                                            // The query takes the token's item, and the DataView
                                            // over its result is filtered by description for each
                                            // row.
                                            string str = string.Format("select iStatusId, sDesc from ClientStatusTypes where iItemId = {0}", _Token.iItemId
                                        );

                                            dsStatus = _mdb.ds(str);
                                            dvStatus = dsStatus.Tables[0].DefaultView;
                                        }

                                        // Some texts are renamed to another status text and some
                                        // are cleared before the lookup; the comparisons are exact
                                        // and case-sensitive.
                                        if (status == "סטודנט")
                                        {
                                            status = "סטודנט/חייל";
                                        }

                                        if (status == "הצופן האישי")
                                        {
                                            status = "";
                                        }

                                        if (status == "אורח אסנט")
                                        {
                                            status = "אסנט";
                                        }

                                        // A status containing any of these phrases is cleared and
                                        // turns the newsletter off; the second phrase also
                                        // blacklists the client.
                                        if (status.IndexOf("לא מעוניין") > -1)
                                        {
                                            status = "";
                                            oClient.bNoNewsLetter = true;

                                        }

                                        if (status.IndexOf("רשימה שחורה") > -1)
                                        {
                                            status = "";
                                            oClient.bNoNewsLetter = true;
                                            oClient.bBlackList = true;

                                        }

                                        if (status.IndexOf("תפקיד") > -1)
                                        {
                                            status = "";
                                            oClient.bNoNewsLetter = true;
                                        }




                                        // Single quotes are doubled, so a description with an
                                        // apostrophe stays one literal in the filter expression.
                                        dvStatus.RowFilter = "sDesc='" + status.Replace("'", "''") + "'";
                                        // A status that is not found is created through the
                                        // service under the parent item. The table is then
                                        // replicated on another thread for changes from ten
                                        // minutes back, and the types are queried again for this
                                        // row and later ones.
                                        if (dvStatus.Count == 0 && status.Length > 0)
                                        {
                                            int iNewStatusId = oWebSvc.InsUpdClientStatusType(_Token.iParentItemId, 0, status);
                                            EZdb.CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "ClientStatusTypes", DateTime.Now.AddMinutes(-10));


                                            string str = string.Format("select iStatusId, sDesc from ClientStatusTypes where iItemId = {0}", _Token.iItemId
                                        );

                                            dsStatus = _mdb.ds(str);
                                            dvStatus = dsStatus.Tables[0].DefaultView;
                                            dvStatus.RowFilter = "sDesc='" + status.Replace("'", "''") + "'";
                                            // the replication may not have brought it yet: the number that the service gave it
                                            if (dvStatus.Count == 0 && iNewStatusId > 0)
                                                dsStatus.Tables[0].Rows.Add(iNewStatusId, status);
                                        }

                                        // Only a status type that was found adds a bit; a status
                                        // the service could not create leaves iStatus as it is.
                                        if (dvStatus.Count > 0)
                                        {


                                            // Each status id sets its own bit by adding 2 raised
                                            // to that id: id 3 adds 8. This packs the client's
                                            // statuses into iStatus.
                                            oClient.iStatus += System.Convert.ToInt32(Math.Pow(2.0, System.Convert.ToInt32(dvStatus[0]["iStatusId"])));
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }




                            // The newsletter column differs by item. For 9285 a value of "0" turns
                            // the newsletter off, and for 9420 a true value does. For 8130,
                            // bMailingList has the opposite sense, so true keeps the newsletter
                            // on. A missing or unreadable column changes nothing.
                            if (_Token.iItemId == 9285)
                            {
                                try
                                {
                                    if (row["bNoNewsLetter"].ToString().Trim() == "0")
                                    {
                                        oClient.bNoNewsLetter = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else if (_Token.iItemId == 9420)
                            {
                                try
                                {
                                    if (Convert.ToBoolean(row["bNoNewsLetter"]))
                                    {
                                        oClient.bNoNewsLetter = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else if (_Token.iItemId == 8130)
                            {
                                try
                                {
                                    bool notes = true;
                                    notes = Convert.ToBoolean(row["bMailingList"]);

                                    oClient.bNoNewsLetter = !notes;

                                }
                                catch
                                {
                                }
                            }


                            // Each name column is optional; a missing one leaves its part empty.
                            sFirstName = sLastName = "";
                            try
                            {
                                sFirstName = row["sFirstName"].ToString().Trim();
                            }
                            catch
                            {
                            }


                            try
                            {
                                sLastName = row["sLastName"].ToString().Trim();
                            }
                            catch
                            {
                            }


                            if (sFirstName == null) { sFirstName = ""; }
                            if (sLastName == null) { sLastName = ""; }

                            // Trim drops the joining space when one part is missing, so a last
                            // name alone gets no leading space.
                            oClient.sFullName = (sFirstName + " " + sLastName).Trim();

                            // The single sFullName column is used only when both parts are empty.
                            if (oClient.sFullName.Length == 0){
                                try
                                {
                                    oClient.sFullName = row["sFullName"].ToString().Trim();
                                }
                                catch
                                {
                                    oClient.sFullName = "";
                                }
                            }

                            // A one-character name counts as no name.
                            if (oClient.sFullName.Length == 1)
                            {
                                oClient.sFullName = "";
                            }

                            // Two fixed tags in parentheses are removed, then any empty "()" left
                            // behind.
                            oClient.sFullName = oClient.sFullName.Replace("(כלה)", "");
                            oClient.sFullName = oClient.sFullName.Replace("(חתן)", "");
                            oClient.sFullName = oClient.sFullName.Replace("()", "");


                            // A name of the form X/X is reduced to X, and X/Y stays as it is. With
                            // more slashes, only the first two parts are compared.
                            if (oClient.sFullName.IndexOf("/") > -1)
                            {
                                try
                                {
                                    string[] temp = oClient.sFullName.Split(Convert.ToChar("/"));
                                    if (temp[0] == temp[1])
                                    {
                                        oClient.sFullName = temp[0];
                                    }
                                }
                                catch
                                {
                                }
                            }



                            // For item 10305, double spaces are squeezed and the first word
                            // becomes sHashClientId. The rest, with every '@' turned into a space,
                            // becomes the name, so "123 A@B" gives hash "123" and name "A B". A
                            // name of one word is left whole.
                            if (_Token.iItemId == 10305)
                            {
                                oClient.sFullName = oClient.sFullName.Replace("  ", " ");

                                int idx = oClient.sFullName.IndexOf(" ");
                                if (idx > -1)
                                {
                                    string sHashClientId = oClient.sFullName.Substring(0, idx);
                                    string sFullName = oClient.sFullName.Substring(idx + 1);
                                    oClient.sFullName = sFullName.Replace("@", " ");
                                    oClient.sHashClientId = sHashClientId;
                                }

                            }


                            // A second name goes in front, joined by " - ", so second name "B"
                            // with name "A" gives "B - A". It stands alone when there is no name
                            // yet.
                            string sFullName2 = "";
                            try
                            {
                                sFullName2 = row["sFullName2"].ToString().Trim();
                            }
                            catch
                            {
                            }


                            if (sFullName2.Length > 0){
                                if (oClient.sFullName == "")
                                {
                                    oClient.sFullName = sFullName2;
                                }
                                else
                                {
                                    oClient.sFullName = sFullName2 + " - " + oClient.sFullName;
                                }
                            }


                            

                            // For item 8700, a client with no name is named by the raw sTel1 text.
                            if (_Token.iItemId == 8700 && oClient.sFullName == "")
                            {
                                oClient.sFullName = row["sTel1"].ToString().Trim();


                            }



                            // The company is read here but is put before the name only after all
                            // cleaning, just before the duplicate lookup.
                            string sCompany;

                            sCompany = "";
                            try
                            {
                                sCompany = row["sCompany"].ToString().Trim();
                            }
                            catch
                            {
                                sCompany = "";
                            }

                            if (oClient.sFullName == null || oClient.sFullName == "")
                            {
                                // For item 8040, a nameless client is named by the part of
                                // sEMailAdd before '@', or by the whole text when it has no '@'.
                                if (_Token.iItemId == 8040)
                                {
                                    // no first name & no last name... maybe put something there
                                    oClient.sFullName = row["sEMailAdd"].ToString().Trim();
                                    try
                                    {
                                        int id = oClient.sFullName.IndexOf("@");
                                        if (id > -1)
                                        {
                                            oClient.sFullName = oClient.sFullName.Substring(0, id);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                }


                            }
                            



                            // Rows still without a name are dropped here: none of the steps below,
                            // nor the lookup or sending, run for them.
                            if (oClient.sFullName.Length > 0)
                            {

                                try
                                {
                                    // The letter T is removed. A sTel1 holding two numbers split
                                    // by ';' or '/' gives its first part to sTel1 and its second
                                    // to sTel2. The whole phone step shares one try, so an
                                    // exception anywhere in it skips the rest of the step.
                                    oClient.sTel1 = row["sTel1"].ToString().Trim();
                                    oClient.sTel1 = oClient.sTel1.Replace("T", "");

                                    if (oClient.sTel1.IndexOf(";") > -1)
                                    {
                                        string[] txt = oClient.sTel1.Split(Convert.ToChar(";"));
                                        oClient.sTel1 = txt[0];
                                        oClient.sTel2 = txt[1];
                                    }

                                    if (oClient.sTel1.IndexOf("/") > -1)
                                    {
                                        string[] txt = oClient.sTel1.Split(Convert.ToChar("/"));
                                        oClient.sTel1 = txt[0];
                                        oClient.sTel2 = txt[1];
                                    }
                                    // Nine-digit numbers with one of the listed two-digit prefixes
                                    // get a leading 0, and so do eight-digit ones with one of the
                                    // listed first digits: "521234567" becomes "0521234567".
                                    if (oClient.sTel1.Length == 9)
                                    {
                                        if (oClient.sTel1.Substring(0, 2) == "52" || oClient.sTel1.Substring(0, 2) == "50" || oClient.sTel1.Substring(0, 2) == "54" || oClient.sTel1.Substring(0, 2) == "57")
                                        {
                                            oClient.sTel1 = "0" + oClient.sTel1;
                                        }

                                    }
                                    else if (oClient.sTel1.Length == 8)
                                    {
                                        if (oClient.sTel1.Substring(0, 1) == "8" || oClient.sTel1.Substring(0, 1) == "9" || oClient.sTel1.Substring(0, 1) == "4" || oClient.sTel1.Substring(0, 1) == "2" || oClient.sTel1.Substring(0, 1) == "3")
                                        {
                                            oClient.sTel1 = "0" + oClient.sTel1;
                                        }
                                    }

                                    // The second number from the split gets the nine-digit rule
                                    // only.
                                    if (oClient.sTel2.Length == 9)
                                    {
                                        if (oClient.sTel2.Substring(0, 2) == "52" || oClient.sTel2.Substring(0, 2) == "50" || oClient.sTel2.Substring(0, 2) == "54" || oClient.sTel2.Substring(0, 2) == "57")
                                        {
                                            oClient.sTel2 = "0" + oClient.sTel2;
                                        }

                                    }
                                }
                                catch
                                {
                                }

                                // A lone character or "0" means no phone.
                                if (oClient.sTel1.Length == 1 || oClient.sTel1 == "0")
                                {
                                    oClient.sTel1 = "";
                                }


                                // The sTel2 column is read only when the split gave no second
                                // number.
                                if (oClient.sTel2 == null || oClient.sTel2.Length == 0)
                                {
                                    try
                                    {
                                        oClient.sTel2 = row["sTel2"].ToString().Trim();
                                        oClient.sTel2 = oClient.sTel2.Replace("T", "");
                                    }
                                    catch
                                    {
                                    }

                                    if (oClient.sTel2.Length == 1 || oClient.sTel2 == "0")
                                    {
                                        oClient.sTel2 = "";
                                    }
                                }


                                // A number found only in sTel2 moves to sTel1.
                                if (oClient.sTel1.Length == 0 && oClient.sTel2.Length > 0)
                                {
                                    oClient.sTel1 = oClient.sTel2;
                                    oClient.sTel2 = "";
                                }


                                string tel3 = "";
                                try
                                {
                                    tel3 = row["sTel3"].ToString().Trim();
                                }
                                catch
                                {
                                }


                                // sTel3 fills sTel2 only while sTel2 is empty.
                                if (tel3.Length > 0 && oClient.sTel2.Length == 0)
                                {
                                    oClient.sTel2 = tel3;
                                }



                                // Repeated because sTel3 may just have filled sTel2 while sTel1
                                // was empty; if so, the number moves up to sTel1.
                                if (oClient.sTel2.Length > 0 && oClient.sTel1.Length == 0)
                                {
                                    oClient.sTel1 = oClient.sTel2;
                                    oClient.sTel2 = "";
                                }


                                // With all three numbers present, sTel2 takes sTel3 when sTel3 has
                                // more digits, counting digits only.
                                if (oClient.sTel1.Length > 0 && oClient.sTel2.Length > 0 && tel3.Length > 0)
                                {
                                    string tel = "";
                                    tel = System.Text.RegularExpressions.Regex.Replace(oClient.sTel2, "[^0-9]", "");
                                    
                                    if (System.Text.RegularExpressions.Regex.Replace(tel3, "[^0-9]", "").Length > tel.Length)
                                    {
                                        oClient.sTel2 = tel3;
                                    }

                                }


                                string tel2;
                                tel2 = oClient.sTel1;
                                // The scan walks sTel1 from its end. Each character that is not a
                                // digit, '-' or '/' has every copy of it replaced by '*', one
                                // character for one, so the length and the index stay valid.
                                // Removing '*' afterwards leaves only digits, '-' and '/': "03
                                // 123(4)" becomes "031234".
                                for (int i = 0; i < tel2.Length; i++)
                                {

                                    string x;
                                    x = tel2.Substring(tel2.Length - 1 - i, 1);

                                    char c = Convert.ToChar(x);
                                    char c1 = Convert.ToChar("0");
                                    char c2 = Convert.ToChar("9");
                                    if (Convert.ToInt32(c) < Convert.ToInt32(c1) || Convert.ToInt32(c) > Convert.ToInt32(c2))
                                    {
                                        if (x != "-" && x != "/")
                                        {
                                            tel2 = tel2.Replace(c.ToString(), "*");
                                        }
                                    }
                                }




                                tel2 = tel2.Replace("*", "");
                                if (tel2 != oClient.sTel1)
                                {
                                    oClient.sTel1 = tel2;
                                }

                                try
                                {
                                    oClient.sFax = row["sFax"].ToString().Trim();
                                }
                                catch
                                {
                                }


                                // A one-character fax or "0" counts as none.
                                if (oClient.sFax.Length == 1 || oClient.sFax == "0")
                                {
                                    oClient.sFax = "";
                                }

                                try
                                {
                                    oClient.sEmailAdd = row["sEMailAdd"].ToString().Trim();
                                }
                                catch
                                {
                                }



                                // For item 9351, the sEMailAddress column replaces sEMailAdd
                                // whenever it can be read.
                                if (_Token.iItemId == 9351)
                                {
                                    try
                                    {
                                        oClient.sEmailAdd = row["sEMailAddress"].ToString().Trim();
                                    }
                                    catch
                                    {
                                    }
                                }


                                // Angle brackets are dropped and an address without '@' is
                                // cleared. Commas become ';', so several addresses end up split by
                                // semicolons.
                                oClient.sEmailAdd = oClient.sEmailAdd.Replace("<", "");
                                oClient.sEmailAdd = oClient.sEmailAdd.Replace(">", "");

                                if (oClient.sEmailAdd.Length == 1 || oClient.sEmailAdd == "0")
                                {
                                    oClient.sEmailAdd = "";
                                }

                                if (oClient.sEmailAdd.IndexOf("@") == -1)
                                {
                                    oClient.sEmailAdd = "";
                                }

                                if (oClient.sEmailAdd.IndexOf(",") > -1)
                                {
                                    oClient.sEmailAdd = oClient.sEmailAdd.Replace(",", ";");
                                }


                                if (oClient.sFullName.Length == 0 && oClient.sEmailAdd.Length > 5)
                                {
                                    int id = oClient.sEmailAdd.IndexOf("@");
                                    if (id > 0)
                                    {
                                        oClient.sFullName = oClient.sEmailAdd.Substring(0, id);
                                    }




                                }



                                // sAddress is read first, with sAddress1 as fallback; one
                                // character or "0" counts as none, and the sequence ",.," is
                                // removed.
                                try
                                {
                                    oClient.sAddress = row["sAddress"].ToString().Trim();
                                    if (oClient.sAddress.Length == 1 || oClient.sAddress == "0")
                                    {
                                        oClient.sAddress = "";
                                    }

                                    oClient.sAddress = oClient.sAddress.Replace(",.,", "");

                                }
                                catch
                                {
                                }

                                if (oClient.sAddress == "")
                                {
                                    try
                                    {
                                        oClient.sAddress = row["sAddress1"].ToString().Trim();
                                        if (oClient.sAddress.Length == 1 || oClient.sAddress == "0")
                                        {
                                            oClient.sAddress = "";
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }


                                try
                                {
                                    oClient.sAddress2 = row["sAddress2"].ToString().Trim();
                                }
                                catch
                                {
                                }

                                if (oClient.sAddress2.Length == 1 || oClient.sAddress2 == "0")
                                {
                                    oClient.sAddress2 = "";
                                }

                                // After this step sAddress2 is empty in every case: it either
                                // moves into an empty sAddress or is appended to sAddress after a
                                // space.
                                if (oClient.sAddress.Length == 0 && oClient.sAddress2.Length > 0)
                                {
                                    oClient.sAddress = oClient.sAddress2;
                                    oClient.sAddress2 = "";
                                }
                                else if (oClient.sAddress.Length > 0 && oClient.sAddress2.Length > 0)
                                {
                                    oClient.sAddress = oClient.sAddress + " " + oClient.sAddress2;
                                    oClient.sAddress2 = "";
                                }

                                // The placeholder text "City" counts as no second address line.
                                if (oClient.sAddress2 == "City")
                                {
                                    oClient.sAddress2 = "";
                                }

                                string sCity;
                                sCity = "";
                                try
                                {
                                    sCity = row["sCity"].ToString().Trim();
                                }
                                catch
                                {
                                }


                                // The city goes to sAddress2 when that is empty; otherwise it is
                                // appended to sAddress after a space.
                                if (sCity.Length > 0)
                                {
                                    if (oClient.sAddress2.Length == 0)
                                    {
                                        oClient.sAddress2 = sCity;
                                    }
                                    else
                                    {
                                        oClient.sAddress = oClient.sAddress + " " + sCity;
                                    }
                                }



                                try
                                {
                                    // The column can turn blacklisting on only when the status
                                    // step has not set it already.
                                    if (!oClient.bBlackList)
                                    {
                                        oClient.bBlackList = System.Convert.ToBoolean(row["bBlackList"]);
                                    }
                                }
                                catch
                                {
                                }


                                try
                                {
                                    oClient.bVIP = System.Convert.ToBoolean(row["bVIP"]);
                                }
                                catch
                                {
                                }



                                string sGender;
                                sGender = "";
                                try
                                {
                                    sGender = row["sGender"].ToString().Trim();
                                }
                                catch
                                {
                                }

                                // Values of the first case group add 1 to iFlag and values of the
                                // second add 2. Any other value, or a missing column, leaves both
                                // bits unset.
                                switch (sGender)
                                {
                                    case "ז":
                                    case "M":
                                    case "גבר":
                                    case "זכר":
                                        oClient.iFlag += 1;
                                        break;
                                    case "נ":
                                    case "F":
                                    case "אשה":
                                    case "נקבה":
                                        oClient.iFlag += 2;
                                        break;
                                }


                                try
                                {
                                    oClient.sZipCode = row["sZipCode"].ToString().Trim();
                                }
                                catch
                                {
                                }


                                // A one-character zip or "0" counts as none, '[' is removed, and
                                // the placeholder "PostalCode" is cleared.
                                if (oClient.sZipCode.Length == 1 || oClient.sZipCode == "0")
                                {
                                    oClient.sZipCode = "";
                                }

                                oClient.sZipCode = oClient.sZipCode.Replace("[", "");

                                if (oClient.sZipCode == "PostalCode")
                                {
                                    oClient.sZipCode = "";
                                }


                                // For item 1876 the birth date is parsed again from
                                // day/month/year: "5/3/yyyy" is rewritten as "03/05/yyyy" before
                                // conversion. If this fails, the value from the first attempt
                                // stays.
                                bool dateFormat = false;
                                dateFormat = _Token.iItemId == 1876;

                                try
                                {
                                    oClient.dtBirth = Convert.ToDateTime(row["dtBirth"].ToString().Trim());
                                }
                                catch
                                {
                                }



                                if (dateFormat)
                                {
                                    string dateStr = "";
                                    try
                                    {
                                        dateStr = row["dtBirth"].ToString().Trim();
                                    }
                                    catch
                                    {
                                    }
                                    if (dateStr == null)
                                    {
                                        dateStr = "";
                                    }

                                    if (dateStr.Length > 0)
                                    {
                                        try
                                        {
                                            string[] dateArr = dateStr.Split(Convert.ToChar("/"));

                                            string mm = dateArr[1];
                                            if (mm.Length == 1)
                                            {
                                                mm = "0" + mm;
                                            }

                                            string dd = dateArr[0];
                                            if (dd.Length == 1)
                                            {
                                                dd = "0" + dd;
                                            }

                                            string yyyy = dateArr[2];
                                            dateStr = mm + "/" + dd + "/" + yyyy;
                                            oClient.dtBirth = Convert.ToDateTime(dateStr);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                }



                                try
                                {
                                    oClient.dtBirth2 = Convert.ToDateTime(row["dtBirth2"].ToString().Trim());
                                }
                                catch
                                {
                                }

                                // When only the second birth date is real (not the year-1900
                                // default), it moves to dtBirth and dtBirth2 goes back to the
                                // default.
                                if (oClient.dtBirth.Year == 1900)
                                {
                                    if (oClient.dtBirth2.Year != 1900){
                                        oClient.dtBirth = oClient.dtBirth2;
                                        oClient.dtBirth2 = Convert.ToDateTime("1900-01-01");
                                    }
                                }


                                // Item 9042 reads the marriage date from a differently spelled
                                // column. Dots become slashes, and a day and month without a year
                                // get "/2000", so "12.6" becomes "12/6/2000". An unreadable value
                                // keeps the default.
                                try
                                {
                                    string sM = "";
                                    if (_Token.iItemId == 9042)
                                    {
                                        sM = row["dtMerriage"].ToString().Trim();
                                    }
                                    else
                                    {
                                        sM = row["dtMarriage"].ToString().Trim();
                                    }

                                    if (sM.Length>0)
                                    {
                                        sM = sM.Replace(".","/");
                                        if (sM.Split(Convert.ToChar("/")).Length == 2)
                                        {
                                            sM = sM + "/2000";
                                        }

                                        oClient.dtMarriage = Convert.ToDateTime(sM);
                                    }
                                }
                                catch
                                {
                                }




                                // iLang must be a number. For item 7884 a positive value is
                                // lowered by one, so 1 becomes 0; anything unreadable gives 0. The
                                // country step below may still set it to 1.
                                try
                                {
                                    oClient.iLang = Convert.ToInt16(row["iLang"].ToString().Trim());
                                    if (_Token.iItemId == 7884 && oClient.iLang > 0)
                                    {
                                        oClient.iLang -= 1;
                                    }
                                }
                                catch
                                {
                                    oClient.iLang = 0;
                                }

                                // Line breaks in sRemark become spaces, and "0" counts as no
                                // remark.
                                try
                                {
                                    oClient.sRemark = row["sRemark"].ToString().Trim();
                                    oClient.sRemark = oClient.sRemark.Replace("\r\n", " ");
                                }
                                catch
                                {
                                }

                                if (oClient.sRemark == "0")
                                {
                                    oClient.sRemark = "";
                                }




                                // Columns sRemark1 to sRemark4 are appended after sRemark, each on
                                // its own line; missing or empty ones are skipped.
                                for (int remrk = 1; remrk < 5; remrk++)
                                {

                                    string sRemark = "";
                                    try
                                    {
                                        sRemark = row["sRemark" + remrk.ToString()].ToString().Trim();
                                    }
                                    catch
                                    {
                                        sRemark = "";
                                    }

                                    if (sRemark == null)
                                    {
                                        sRemark = "";
                                    }

                                    if (sRemark.Length > 0)
                                    {
                                        if (oClient.sRemark.Length > 0)
                                        {
                                            oClient.sRemark = oClient.sRemark + "\n" + sRemark;
                                        }
                                        else
                                        {
                                            oClient.sRemark = sRemark;
                                        }

                                    }



                                }
                                // For item 9351 all remarks are dropped. For item 9285, a company
                                // number replaces the remarks with a fixed label followed by that
                                // number.
                                if (_Token.iItemId == 9351)
                                {
                                    oClient.sRemark = "";

                                }

                                if (_Token.iItemId == 9285)
                                {
                                    string compNo = "";
                                    try
                                    {
                                        compNo = row["sCompNo"].ToString().Trim();
                                        if (compNo.Length > 0)
                                        {
                                            oClient.sRemark = "מס. חברה: " + compNo;
                                        }

                                    }
                                    catch
                                    {
                                    }
                                }



                                // The ID comes from sID, else from sHPNumber, and in each case one
                                // character or "0" counts as empty.
                                string sID;
                                sID = "";
                                try
                                {
                                    sID = row["sID"].ToString().Trim();
                                }
                                catch
                                {
                                }


                                if (sID == null)
                                {
                                    sID = "";
                                }

                                if (sID.Length == 1 || sID == "0")
                                {
                                    sID = "";
                                }
                                if (sID.Length == 0)
                                {
                                    try
                                    {
                                        sID = row["sHPNumber"].ToString().Trim();
                                    }
                                    catch
                                    {
                                    }


                                    if (sID == null)
                                    {
                                        sID = "";
                                    }

                                    if (sID.Length == 1 || sID == "0")
                                    {
                                        sID = "";
                                    }
                                }








                                if (sID.Length > 0)
                                {
                                    oClient.sID = sID;
                                }

                                // sID2 is read only when the first two gave nothing, so it never
                                // overwrites an earlier ID.
                                if (sID.Length == 0)
                                {
                                    try
                                    {
                                        sID = row["sID2"].ToString().Trim();
                                    }
                                    catch
                                    {
                                    }


                                    if (sID == null)
                                    {
                                        sID = "";
                                    }

                                    if (sID.Length == 1 || sID == "0")
                                    {
                                        sID = "";
                                    }
                                }

                                if (sID.Length > 0)
                                {
                                    oClient.sID = sID;
                                }



                                // Item 9876 reads the hash number from sHashNo and every other
                                // item reads it from sHashId. A non-empty value overrides any hash
                                // taken from the name above.
                                string sHashNo;
                                sHashNo = "";
                                try
                                {
                                    if (_Token.iItemId == 9876)
                                    {
                                        sHashNo = row["sHashNo"].ToString();
                                    }
                                    else
                                    {
                                        sHashNo = row["sHashId"].ToString();
                                    }

                                }
                                catch
                                {
                                }


                                if (sHashNo != null && sHashNo.Length > 0)
                                {
                                    oClient.sHashClientId = sHashNo;
                                }



                                // A title is set only when the column has text; otherwise sTitle
                                // keeps what the new CClient holds, which the client-mode step
                                // turns from null into an empty string.
                                string sTitle;
                                sTitle = "";
                                try
                                {
                                    sTitle = row["sTitle"].ToString();
                                }
                                catch
                                {
                                }


                                if (sTitle != null && sTitle.Length > 0)
                                {
                                    oClient.sTitle = sTitle;
                                }



                                string country;
                                country = "";
                                try
                                {
                                    country = row["sCountry"].ToString().Trim();
                                    // "usa" and "u.s.a", in any case, become the full country
                                    // name, and the placeholder "Country" counts as none.
                                    if (country.ToLower() == "usa" || country.ToLower() == "u.s.a")
                                    {
                                        country = "United States";
                                    }
                                }
                                catch
                                {
                                }


                                if (country == "Country")
                                {
                                    country = "";
                                }

                                if (country.Length > 0)
                                {


                                    // The countries file is read once and its second table is
                                    // searched. If reading fails, dsL is already set and dvL stays
                                    // null, so no row gets a country and the file is not tried
                                    // again.
                                    if (dsL == null)
                                    {
                                        try
                                        {
                                            string fName;
                                            fName = "D:\\Temp\\Countries.xml";
                                            fName = "D:\\Temp\\Countries.xml";
                                            dsL = new DataSet();
                                            dsL.ReadXmlSchema(fName.Replace(".xml", ".xsd"));
                                            dsL.ReadXml(fName);
                                            dvL = dsL.Tables[1].DefaultView;
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    if (dvL != null)
                                    {
                                        // The text is tried first as a two-letter code and then as
                                        // a description. A match with id 109 from the code is
                                        // stored as 0. Any match whose text is not "IL" sets iLang
                                        // to 1.
                                        dvL.RowFilter = "sAlpha2Code='" + country.Replace("'", "''") + "'";
                                        if (dvL.Count > 0)
                                        {
                                            oClient.iCountryId = Convert.ToInt16(dvL[0]["iCountryId"]);
                                            if (oClient.iCountryId == 109)
                                            {
                                                oClient.iCountryId = 0;
                                            }

                                            if (country != "IL")
                                            {
                                                oClient.iLang = 1;
                                            }

                                        }
                                        else
                                        {
                                            dvL.RowFilter = "sDesc='" + country.Replace("'", "''") + "'";
                                            if (dvL.Count > 0)
                                            {
                                                oClient.iCountryId = Convert.ToInt16(dvL[0]["iCountryId"]);
                                                if (country != "IL")
                                                {
                                                    oClient.iLang = 1;
                                                }
                                            }


                                        }
                                    }
                                }

                                if (oClient.sFullName.Length > 0)
                                {
                                    // the name as it is stored, so that the checks below find a client imported before
                                    if (sCompany != null && sCompany.Length > 0)
                                    {
                                        oClient.sFullName = sCompany + " - " + oClient.sFullName;
                                    }

                                    // The checks below run in order, each only while no match has
                                    // been found: e-mail with name; name alone when there is
                                    // neither e-mail nor phone; phone with name when there is a
                                    // phone but no e-mail; phone with e-mail; and e-mail alone. A
                                    // failed query counts as no match, because id stays 0.
                                    bool exist = false;
                                    string select;
                                    int id =0;


                                    if (oClient.sEmailAdd.Length > 0)
                                    {
                                        // The placeholders are filled by text replacement, with
                                        // single quotes doubled in the e-mail and in the name.
                                        select = "select iClientId from Clients where sEmailAdd='@sEmailAdd' and sFullname = '@sFullName'";
                                        select = select.Replace("@sEmailAdd", oClient.sEmailAdd.Replace("'", "''"));
                                        select = select.Replace("@sFullName", oClient.sFullName.Replace("'", "''"));
                                        try
                                        {
                                            id = _mdb.ExecuteIntScalar(select);
                                        }
                                        catch
                                        {
                                        }

                                        exist = id > 0;

                                    }


                                    if (!exist && oClient.sEmailAdd.Length == 0 && oClient.sTel1.Length == 0)
                                    {
                                        // Apostrophes are stripped from both the stored name and
                                        // the new one, so names that differ only by apostrophes
                                        // match.
                                        select = "select iClientId from Clients where replace(sFullname, '''','') = '@sFullName'";
                                        select = select.Replace("@sFullName", oClient.sFullName.Replace("'","")  );
                                        try
                                        {
                                            id = _mdb.ExecuteIntScalar(select);
                                        }
                                        catch
                                        {
                                        }

                                        exist = id > 0;

                                    }



                                    if (!exist && oClient.sEmailAdd.Length == 0 && oClient.sTel1.Length > 0)
                                    {
                                        select = "select iClientId from Clients where sTel1='@sTel1' and replace(sFullname, '''','') = '@sFullName'";
                                        // sTel1 goes in as it is; after the cleaning above it
                                        // holds only digits, '-' and '/'.
                                        select = select.Replace("@sTel1", oClient.sTel1);
                                        select = select.Replace("@sFullName", oClient.sFullName.Replace("'", ""));
                                        try
                                        {
                                            id = _mdb.ExecuteIntScalar(select);
                                        }
                                        catch
                                        {
                                        }

                                        exist = id > 0;

                                    }


                                    if (!exist && oClient.sEmailAdd.Length > 0 && oClient.sTel1.Length > 0)
                                    {
                                        select = "select iClientId from Clients where sTel1='@sTel1' and sEmailAdd='@sEmailAdd'";
                                        select = select.Replace("@sTel1", oClient.sTel1);
                                        select = select.Replace("@sEmailAdd", oClient.sEmailAdd.Replace("'", "''"));
                                        try
                                        {
                                            id = _mdb.ExecuteIntScalar(select);
                                        }
                                        catch
                                        {
                                        }

                                        exist = id > 0;

                                    }


                                    // The last check matches any client with the same e-mail,
                                    // whatever its name.
                                    if (!exist && oClient.sEmailAdd.Length > 0)
                                    {
                                        select = "select iClientId from Clients where sEmailAdd='@sEmailAdd'";
                                        select = select.Replace("@sEmailAdd", oClient.sEmailAdd.Replace("'", "''"));
                                        try
                                        {
                                            id = _mdb.ExecuteIntScalar(select);
                                        }
                                        catch
                                        {
                                        }

                                        exist = id > 0;


                                    }
                                    

                                    // A match keeps its id on the client, and the item-specific
                                    // updates below use that id.
                                    if (exist)
                                    {
                                        oClient.iClientId = id;

                                    }

                                    if (!exist)
                                    {
                                        // New clients are sent only in client mode; in any other
                                        // mode an unmatched client is neither sent nor stored
                                        // here.
                                        if (_Token.eAppMode == EZCommon.AppMode.Client)
                                        {
                                            // clientOnly
                                            if (oClient.dtMarriage.Year < 1900)
                                            {
                                                // Years below 1900 are moved to 2000, with month and
                                                // day kept.
                                                oClient.dtMarriage = oClient.dtMarriage.AddYears(2000 - oClient.dtMarriage.Year);
                                            }

                                            if (oClient.dtBirth.Year < 1900)
                                            {
                                                oClient.dtBirth = oClient.dtBirth.AddYears(2000 - oClient.dtBirth.Year);
                                            }

                                            if (oClient.dtBirth2.Year < 1900)
                                            {
                                                oClient.dtBirth2 = oClient.dtBirth2.AddYears(2000 - oClient.dtBirth2.Year);
                                            }

                                            if (oClient.sTitle == null)
                                            {
                                                oClient.sTitle = "";
                                            }


                                            

                                            // Clients are sent 50 at a time, with a one-second
                                            // pause after each batch. A false result ends the
                                            // import through ret.
                                            if (_Token.iItemId != 1001)
                                            {
                                                Clients.Add(oClient);
                                                if (Clients.Count >= 50)
                                                {

                                                    ret = oWebSvc.InsUpdClientDetails(_Token.iParentItemId, Clients.ToArray());
                                                    System.Threading.Thread.Sleep(1000);
                                                    Clients.Clear();
                                                }
                                            }
                                            else
                                            {
                                                // Item 1001 sends each client alone and tries once
                                                // more after a second. A result of 0 or below is
                                                // kept as 0.
                                                clientId = oWebSvc.InsUpdClientDetails(_Token.iParentItemId, oClient);
                                                if (clientId <= 0)
                                                {
                                                    System.Threading.Thread.Sleep(1000);
                                                    clientId = oWebSvc.InsUpdClientDetails(_Token.iParentItemId, oClient);
                                                    if (clientId <= 0)
                                                    {
                                                        clientId = 0;
                                                    }
                                                }

                                                bool makeAgent = false;

                                                makeAgent = _Token.iItemId == 9876 & DateTime.Now.ToShortDateString() == "03/12/2017";
                                                // When makeAgent holds and the client was created,
                                                // an agent is created for it unless one already
                                                // exists, and clientId then takes the agent call's
                                                // result. Otherwise the new id is stored on the
                                                // client.
                                                if (clientId > 0 & makeAgent)
                                                {
                                                    int cId = clientId;
                                                    
                                                    if (cId > 0)
                                                    {
                                                        select = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, cId);

                                                        // A zero from the lookup, meaning no agent row,
                                                        // leads to the agent being created.
                                                        if ( Convert.ToInt16( _mdb.ExecuteIntScalar(select)) == 0)
                                                        {
                                                            clientId = oWebSvc.InsUpdAgents(_Token.iParentItemId, Convert.ToInt16(0), Convert.ToInt16(0), cId, Convert.ToDecimal(0) , Convert.ToInt16(0) );
                                                        }


                                                       
                                                    }


                                                }
                                                else
                                                {
                                                    oClient.iClientId = clientId;
                                                }




                                            }


                                        }

                                    }
                                    else if (_Token.iItemId == 9876)
                                    {
                                        if (oClient.sID.Length > 0)
                                        {
                                            // For item 9876, a matched client with an ID gets an
                                            // update of sID on its ItemClients row. The command
                                            // goes to LogExec with the import path, in which "xml"
                                            // becomes "dat".
                                            string cmd = string.Format("update ItemClients set sID = '{1}', dtUpdate=getdate() where iItemId = {0} and iItemClientId = " + oClient.iClientId.ToString(),
                                                _Token.iItemId,
                                            oClient.sID.Replace("'", "''"));

                                            LogExec(path.Replace("xml", "dat"), cmd);

                                        }
                                    }
                                    else if (_Token.iItemId == 7884)
                                    {
                                        // For item 7884 the status is written only when the client
                                        // has status bits and the stored client has none.
                                        if (oClient.iStatus > 0 && _mdb.ExecuteIntScalar(string.Format("select iStatus from Clients where iItemId = {0} and iClientId = {1}", _Token.iParentItemId, oClient.iClientId)) == 0)
                                        {

                                            string cmd = string.Format("update ItemClients set iStatus = {1}, dtUpdate=getdate() where iItemId = {0} and iItemClientId = " + oClient.iClientId.ToString(),
                                                 _Token.iItemId,
                                             oClient.iStatus);

                                            LogExec(path.Replace("xml", "dat"), cmd);


                                        }


                                    }
                                    else if (_Token.iItemId == 6423)
                                    {
                                        // For item 6423 the CASE adds 4 only when that bit is not
                                        // yet set, so importing the same client again leaves iFlag
                                        // unchanged.
                                        string cmd = string.Format("update ItemClients set iFlag = case when isnull(iFlag, 0) & 4 > 0 then iFlag else iFlag + 4 end, dtUpdate=getdate()  where iItemId = {0} and iItemClientId = " + oClient.iClientId.ToString(),
                                                 _Token.iItemId);

                                        LogExec(path.Replace("xml", "dat"), cmd);

                                    }
                                }

                            }

                        }



                        // The last, partly filled batch is sent after the loop, unless an earlier
                        // batch failed.
                        if (ret && Clients.Count > 0)
                        {
                            ret = oWebSvc.InsUpdClientDetails(_Token.iParentItemId, Clients.ToArray());
                            Clients.Clear();
                        }
                    }


                    if (_Token.eAppMode == EZCommon.AppMode.Client)
                    {
                        // In client mode, the Clients table is replicated on another thread for
                        // changes from fifty minutes back.
                        EZdb.CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", EZCommon.dt.Now().AddMinutes(-50));
                    }



            }
            catch (Exception ex)
            {
                // Any exception ends the import as false; batches already sent and status types
                // already created stay in place.
                ret = false;
            }

            return ret;

        }


         
    }



}
