/*
 * Seeds the lookup tables the program reads month, country and expense-type data from, filling
 * each table only when it has no rows for the relevant language or, for expense types, no rows at
 * all. FillUpSomeData runs four sections in a fixed order: months for iLang 0 (which also contains
 * the Countries seeding), months for iLang 1, and then expense types, creating the ExpensesTypes
 * table first if the count query returns null. Each section follows the same pattern: a count
 * query through _mdb.ExecuteScaler, a batch of literal inserts through _mdb.ExecuteSQL with
 * _mdb.bKeepConnOpen raised for the batch, and a finally block that lowers it. Progress is
 * reported to the passed Form1 between sections.
 */
using System;

namespace MidaLia
{
    partial class CMaintenance
    {
        /// <summary>
        /// Returns false when a checked insert fails or when an exception reaches one of the three
        /// outer catch blocks; otherwise it returns whatever _b last held. Running it twice is
        /// harmless, because every section is skipped once its count is nonzero. sVer plays no part
        /// in the result.
        /// </summary>
        private bool FillUpSomeData(string sVer, Form1 Frm)
        {
            string _sSQL;
            string _s;
            // Starts true so that a run where every table is already filled, and no insert runs,
            // still reports success at the final return.
            bool _b = true;

            // The first progress message is the text _mdb.Msg returns for id 50 in the token's
            // language, passed with false; each later progress call passes an empty string with
            // true.
            Frm.DisplaySimpleProgressMsg(_mdb.Msg(50, _Settings.Token.eLang), false);

            // Add Months and according to Language 
            _sSQL = "select count(iLang) FROM Months Where iLang = 0";
            // Exceptions that reach this catch come from the month count query or from code
            // outside the inner try blocks. Any exception inside the insert batch or the nested
            // Countries section is swallowed by an empty catch lower down and never gets here.
            try
            {
                // The count is returned as a string, so the section runs only when the text is
                // exactly "0". A null or any other value skips the insert batch, but the Countries
                // check below still runs.
                _s = _mdb.ExecuteScaler(_sSQL, true);
                if (_s == "0")
                {
                    // This try has an empty catch, so an exception thrown by any insert stops the
                    // batch silently and execution continues with the Countries section. A false
                    // result from ExecuteSQL, by contrast, is logged and ends the method.
                    try
                    {
                        // The flag is raised before the batch and lowered in the finally below.
                        // Because of that, it is also reset when one of the early returns inside
                        // this try runs.
                        _mdb.bKeepConnOpen = true;

                        // Month rows are keyed by iMonth 1 to 12 together with iLang, and each row
                        // stores a name and a fixed iDays value. This batch writes iLang 0 with
                        // Hebrew-script names.
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(1, 0, 'ינואר', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        // Each month insert is checked. On a false result, the failing SQL is
                        // logged and the method returns false at once, so the English months and
                        // the expense types are not attempted in that run.
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(2, 0, 'פברואר', 28)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(3, 0, 'מרץ', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(4, 0, 'אפריל', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(5, 0, 'מאי', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(6, 0, 'יוני', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(7, 0, 'יולי', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(8, 0, 'אוגוסט', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(9, 0, 'ספטמבר', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(10, 0, 'אוקטובר', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(11, 0, 'נובמבר', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        // This is the last month for iLang 0. If it succeeds, _b is still true
                        // when control moves on to the Countries section.
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(12, 0, 'דצמבר', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                    }
                    catch { }
                    finally { _mdb.bKeepConnOpen = false; }
                }

                // The Countries check sits inside the months' outer try, after the months block.
                // It therefore runs whether or not the months were just inserted, but not when the
                // month count query threw or a month insert returned false.
                _sSQL = "select count(iLang) FROM Countries Where iLang = 0";
                // The empty catch attached to this try swallows an exception from the Countries
                // count query too. A failure here therefore does not log and does not change the
                // return value.
                try
                {
                    _s = _mdb.ExecuteScaler(_sSQL, true);
                    // Countries are seeded only when no iLang 0 rows exist. A partially filled
                    // table is left as it is.
                    if (_s == "0")
                    {
                        try
                        {                            
                            // The flag is lowered by two finally blocks (the inner one and the one
                            // on this try). The double reset means it is false whichever path
                            // leaves the section.
                            _mdb.bKeepConnOpen = true;                            

							// Each country row has iItemId 0, an iContinentId between 1 and 6, an
							// iCountryId, iLang 0 and a Hebrew-script description. Rows that share
							// an iContinentId are grouped under the same continent value.
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,1,1,0,'קנדה')";
							// The result of ExecuteSQL is discarded for every country insert. A
							// failed country row is neither logged nor reflected in _b, and the
							// remaining inserts still run.
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,1,2,0,'ארצות הברית')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,3,0,'ברזיל')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,1,4,0,'שאר אמריקה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,5,0,'בריטניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,6,0,'צרפת')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,7,0,'גרמניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,8,0,'רוסיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,9,0,'איטליה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,10,0,'ספרד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,12,0,'הולנד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,13,0,'פולין')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,14,0,'שאר אירופה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,16,0,'סין')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,17,0,'שאר אסיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,18,0,'דרום אפריקה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,20,0,'שאר אפריקה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,5,21,0,'אוסטרליה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,22,0,'בלגיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,27,0,'בוליביה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,35,0,'בולגריה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,56,0,'קרואטיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,59,0,'קפריסין')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,60,0,'צכיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,61,0,'דנמרק')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,65,0,'אקוודור')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,66,0,'מצריים')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,70,0,'אסטוניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,71,0,'אתיופיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,75,0,'פינלנד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,82,0,'גאורגיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,86,0,'יוון')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,100,0,'הונג קונג')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,101,0,'הונגריה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,103,0,'הודו')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,104,0,'אינדונזיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,107,0,'אירלנד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,110,0,'ארמניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,112,0,'יפן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,114,0,'ירדן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,115,0,'קזחסטאן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,116,0,'קניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,121,0,'קירגיסטאן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,123,0,'לטביה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,130,0,'לוקסנבורג')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,1,144,0,'מקסיקו')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,147,0,'מונקו')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,149,0,'מונטנגרו')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,4,151,0,'מרוקו')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,156,0,'נפאל')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,157,0,'אוסטריה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,5,159,0,'ניו זילנד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,166,0,'נורווגיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,177,0,'אזרביגן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,178,0,'פורטוגל')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,182,0,'רומניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,183,0,'ארגנטינה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,200,0,'סינגפור')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,202,0,'סלובקיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,203,0,'סלובניה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,215,0,'שוודיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,216,0,'שוייץ')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,218,0,'טיוון')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,221,0,'תאילנד')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,228,0,'טורקיה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,229,0,'טורקמניסטאן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,233,0,'אוקריינה')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,238,0,'אורוגווי')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,3,239,0,'אוזבקיסטאן')";
							_mdb.ExecuteSQL(_sSQL);
													
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,6,241,0,'ונצואלה')";
							_mdb.ExecuteSQL(_sSQL);
													
							// This is the last country row. After it, control leaves the iLang 0
							// section with _b unchanged by the country inserts.
							_sSQL = "Insert into Countries (iItemId, iContinentId, iCountryId, iLang, sDesc) values (0 ,2,251,0,'בלרוס')";
							_mdb.ExecuteSQL(_sSQL);
						}
						catch { }
                        finally { _mdb.bKeepConnOpen = false; }
                    }
                }
                catch { }
                finally { _mdb.bKeepConnOpen = false; }
			}
            catch (Exception e)
            {
                // The failing SQL and the exception are logged, and the method returns false. This
                // skips the English months, the expense types and the progress update below.
                EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL, e);
                return false;
            }

            // This progress call runs only once the iLang 0 section has finished without an early
            // return.
            if (Frm != null)
                Frm.DisplaySimpleProgressMsg("", true);


            // Add Months - English
            _sSQL = "select count(iLang) FROM Months Where iLang = 1";
            // This outer try has the same shape as the first section, minus the nested Countries
            // work. Only the count query and code outside the inner try can reach its catch.
            try
            {
                // The section runs only when the count of iLang 1 rows comes back as the string
                // "0".
                _s = _mdb.ExecuteScaler(_sSQL, true);
                if (_s == "0")
                {
                    try
                    {
                        // The flag is raised for the iLang 1 batch and lowered in the finally,
                        // including on an early return.
                        _mdb.bKeepConnOpen = true;

                        // The English rows use the same iMonth and iDays values as the iLang 0
                        // rows, so a month number joins across languages. Only iLang and sDesc
                        // differ.
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(1, 1, 'January', 31)";
                        // As in the first section, a false result is logged with the SQL, and the
                        // method returns false before the expense types are checked.
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(2, 1, 'February', 28)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(3, 1, 'March', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(4, 1, 'April', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(5, 1, 'May', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(6, 1, 'June', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(7, 1, 'July', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(8, 1, 'August', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(9, 1, 'September', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(10, 1, 'October', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(11, 1, 'Novenber', 30)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                        // After the twelfth month succeeds, _b is true going into the expense
                        // section, unless nothing ran here at all.
                        _sSQL = "insert into Months (iMonth, iLang, sDesc, iDays)Values(12, 1, 'December', 31)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                    }
                    catch { }
                    finally { _mdb.bKeepConnOpen = false; }
                }
            }
            catch (Exception e)
            {
                // The SQL logged here is the one last assigned to _sSQL, which is usually the
                // count query that threw.
                EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL, e);
                return false;
            }

            // This progress call runs after the English month section completes without an early
            // return.
            if (Frm != null)
                Frm.DisplaySimpleProgressMsg("", true);


            // Expenses Types
            _sSQL = "select count(iExpenseId) FROM ExpensesTypes";
            // Unlike the inserts, the CREATE TABLE statement sits directly in this try, so an
            // exception from it reaches the catch below and makes the method return false.
            try
            {
                // Counting iExpenseId across the whole table, with no iLang or iItemId filter,
                // means the seed runs only on an empty or missing table.
                _s = _mdb.ExecuteScaler(_sSQL, true);
                // The code treats a null result as the table not existing and creates it before
                // seeding. "0" means the table exists but is empty, so only the inserts run.
                if (_s == null || _s == "0")
                {
                    if (_s == null)
                    {
                        // The table has seven columns: iItemId, iExpenseId, sDesc, iExpenseType,
                        // and three currency columns. The currency columns cPartiality,
                        // cDepreciation and cVatPartiality accept null, which the type-2 rows rely
                        // on for cPartiality and the earlier rows rely on for cDepreciation.
                        _sSQL = "create Table ExpensesTypes (iItemId int not null, iExpenseId long not null, sDesc String(50), iExpenseType int not null, cPartiality currency null, cDepreciation currency null, cVatPartiality currency null)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        // If the table cannot be created, the failure is logged and the method
                        // returns false before any insert is tried.
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                    }

                    // The string holds 19 descriptions separated by '~'. There is no leading,
                    // trailing or doubled separator, so Split yields exactly 19 entries with no
                    // empty strings.
                    string sExpensesTypes = "חשמל~טלפונים קווים~גז/סולר~כבלים/יס~תחזוקה/בעלי מקצוע~חומרי ניקוי~הגיינה~מכבסה" +
                        "~נקיון~מזון לאירוח~פרסום/שיווק~דפוס~הנהלת חשבונות~תוכנת ניהול~ציוד משרדי~מצעים/מגבות~טיפולים רכב~אחזקת בריכה" +
                        "~אחזקה כללי";

                    // Convert.ToChar on the one-character string "~" gives the '~' char that Split
                    // needs.
                    string[] aExpenses = sExpensesTypes.Split(Convert.ToChar("~"));

                    // The counter is shared by every insert below and pre-incremented, so ids run
                    // from 1 with no gaps. The first list gets 1 to 19, the second 20 to 26, the
                    // two single rows 27 and 28, the iExpenseType 1 rows 29 to 32, and the
                    // iExpenseType 2 rows 33 to 40.
                    int iExpenseId = 0;
                    try
                    {
                        // The flag covers all 40 inserts, and the finally below lowers it even if
                        // an insert throws.
                        _mdb.bKeepConnOpen = true;

                        // These rows get iExpenseType 0, cPartiality 100, a null cDepreciation and
                        // cVatPartiality 100. _b is overwritten on each pass without being
                        // checked, so a failed row does not stop the loop.
                        foreach (string s in aExpenses)
                        {
                            // iItemId comes from _Settings.Token for every expense row, unlike the
                            // country rows, which use 0. Each description is placed between single
                            // quotes inside the statement text.
                            _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                                _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s + "', 0, 100, null, 100)";
                            _b = _mdb.ExecuteSQL(_sSQL);
                        }

                        // The list is reused for 7 more descriptions, which receive ids 20 to 26.
                        sExpensesTypes = "ארנונה ומים - עסק" +
                            "~ארנונה - עסק" +
                            "~מים - עסק" +
                            "~אגרות רישוי שונות" +
                            "~ביטוח - עסק" +
                            "~ביטוח רכב" +
                            "~רשיון רכב";

                        // The same '~' split applies, giving 7 entries.
                        aExpenses = sExpensesTypes.Split(Convert.ToChar("~"));

                        foreach (string s in aExpenses)
                        {
                            // The only difference from the first loop is cVatPartiality, which is
                            // 0 here instead of 100. These results are not checked either.
                            _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                                _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s + "', 0, 100, null, 0)";
                            _b = _mdb.ExecuteSQL(_sSQL);
                        }

                        // Id 27 is written with iExpenseType 0, cPartiality 100 and cVatPartiality
                        // 67. Id 28 below uses the same values.
                        string s1 = "דלק";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                                _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 0, 100, null, 67)";
                        _b = _mdb.ExecuteSQL(_sSQL);

                        s1 = "טלפון נייד";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 0, 100, null, 67)";
                        _b = _mdb.ExecuteSQL(_sSQL);


                        // Ids 29 to 32 switch to iExpenseType 1 with cPartiality 25 and a null
                        // cDepreciation. cVatPartiality is 100 for ids 29 and 32 and 0 for ids 30
                        // and 31.
                        s1 = "חשמל בית";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 1, 25, null, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);

                        s1 = "ארנונה בית";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 1, 25, null, 0)";
                        _b = _mdb.ExecuteSQL(_sSQL);

                        s1 = "ארנונה ומים בית";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 1, 25, null, 0)";
                        _b = _mdb.ExecuteSQL(_sSQL);

                        s1 = "אינטרנט בית";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 1, 25, null, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);


                        // Ids 33 to 40 use iExpenseType 2. For these, cPartiality is null,
                        // cDepreciation carries a number (12 for this row) and cVatPartiality is
                        // 100. These rows are also the first in the section whose results are
                        // checked.
                        s1 = "רהיטים - מלון, צימר";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 12, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        // A false result here is logged and causes an early return. Rows 1 to 32
                        // stay in the table, and the finally still lowers bKeepConnOpen.
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 34 is written with cDepreciation 6.
                        s1 = "רהיטים - משרד";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 6, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 35 is written with cDepreciation 7.
                        s1 = "ציוד כללי";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 7, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 36 is written with cDepreciation 15.
                        s1 = "מוצרי חשמל - עסק";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 15, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 37 is written with cDepreciation 20.
                        s1 = "רכב מסחרי מעל 3 טון";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 20, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 38 is written with cDepreciation 33.
                        s1 = "מחשבים אישיים";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 33, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 39 is written with cDepreciation 25.
                        s1 = "מחשבים אחרים";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 25, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }

                        // Id 40 is the last seeded expense type, written with cDepreciation 15.
                        // Its checked result is what _b carries to the final return when this
                        // section runs to completion.
                        s1 = "ספרות מקצועית";
                        _sSQL = "insert into ExpensesTypes (iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality) Values (" +
                            _Settings.Token.iItemId.ToString() + "," + (++iExpenseId).ToString() + ", '" + s1 + "', 2, null, 15, 100)";
                        _b = _mdb.ExecuteSQL(_sSQL);
                        if (_b == false)
                        {
                            EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL);
                            return _b;
                        }
                    }
                    catch { }
                    finally { _mdb.bKeepConnOpen = false; }
                }
            }
            catch (Exception e)
            {
                // The logged SQL is whichever statement _sSQL held last, either the count query or
                // the CREATE TABLE.
                EZMisc.CLogger.LogErr("CMaintenance.AddCol " + _sSQL, e);
                return false;
            }

            // This progress call is reached only when the expense section either ran to completion
            // or was skipped because the table already had rows.
            if (Frm != null)
                Frm.DisplaySimpleProgressMsg("", true);

            // The result is the last value assigned to _b. If every section was skipped, that is
            // the initial true. If the expense section ran, it is the result of id 40. If only a
            // month batch ran, it is the result of its December insert.
            return _b;

        }
    }
}
