/*
 * Connects the sync host to a remote file-transfer server through MoveItDataAccess, moving orders
 * out and result PDFs in. Outbound, a timer runs SendToFTP, which turns each .Order JSON file in
 * the outbox into a renamed upload copy, sends it to the orders folder and marks failed files
 * .ERROR. SubmitNewOrder instead maps one order dictionary into an XML order model and uploads
 * that at once. Inbound, GetUpdatesFor downloads files from the results folder into the inbox and
 * renames each matching PDF from its tilde-delimited name to a dotted .Pending name, or marks it
 * .ISSUE. Most other interface members return empty tables, null rows or success, and the shared
 * state is the settings read through Common, the lazily loaded static data table and a flag that
 * makes a timer run return at once while another is marked as running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using CORE.Interfaces;
using CORE.RequestAndResponses;
using CORE.Synchronizing;
using LWP.Business;
using LWP.Business.Entity;
using Newtonsoft.Json;
using Velvirex.SyncSide.Models;
using PnP.SyncSide;
using System.Text.RegularExpressions;

namespace Velvirex.SyncSide
{
    public class ClientAccess : IClientAccess
    {
        /// <summary>
        /// Null until GetStaticDataTable first loads it from StaticData.xml; after that every call
        /// returns this same instance, and since the field is public and writable, setting it back
        /// to null makes the next call read the file again.
        /// </summary>
        public DataTable StaticDataTable;

        /// <summary>
        /// Set at the start of SendToFTP and cleared in its finally block; a tick that finds it set
        /// returns at once instead of starting a second run.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Starts SendToFTP every UploadTimerInMinutes. SendToFTP logs a failure before it
        /// rethrows, so the tick drops the exception rather than end the host's process.
        /// </summary>
        private readonly System.Threading.Timer _uploadTimer;

        /// <summary>
        /// These forward to Common on every access rather than caching, so each read sees whatever
        /// Common holds at that moment.
        /// </summary>
        private AppSettings Settings => Common.Settings;
        private string ClientCode => Settings.ClientCode;
        private string InboxLocation => Common.InboxLocation;
        private ILogger Logger => Common.Logger;

        /// <summary>
        /// Accepts every row and item without inspecting them.
        /// </summary>
        public bool CanProcessRecord(DataRow row, Object item)
        {
            return true;
        }

        /// <summary>
        /// With UploadTimerInMinutes at 15, the first SendToFTP call comes 15 minutes after
        /// construction and then every 15 minutes, on a thread-pool thread.
        /// </summary>
        public ClientAccess()
        {
            DataAccess = new MoveItDataAccess(Settings);
            var interval = TimeSpan.FromMinutes(Settings.UploadTimerInMinutes);
            // The timer is kept in a readonly field, which holds a reference to it for as long as
            // this instance is reachable.
            _uploadTimer = new System.Threading.Timer(state =>
            {
                try
                {
                    SendToFTP(state);
                }
                catch
                {
                }
            }, null, interval, interval);
        }

        public bool TestOrderContainsPatient => false;

        /// <summary>
        /// The zone is looked up on every access; FindSystemTimeZoneById throws
        /// TimeZoneNotFoundException on a host that does not know this ID.
        /// </summary>
        public TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
        public string ModelKey => "e8e47d05-ac9a-41e5-b907-e5f40d590d9e";

        public bool MustHaveContact => true;

        public bool SyncAllPatients => false;

        internal MoveItDataAccess DataAccess { get; }

        /// <summary>
        /// Returns the UTF-8 bytes of the current local time written in the current culture's
        /// format, so the stamp changes every second and its exact text depends on the machine's
        /// culture.
        /// </summary>
        public object GetNextHotStamp()
        {
            return System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToString());
        }

        public void InformLabPersonal(SynchronizeProcessInfo info)
        {
        }

        /// <summary>
        /// Passes false to the data-access check, whereas SendToFTP calls the same check with true
        /// at the start of each run.
        /// </summary>
        public MessageResponse IsOnline()
        {
            return DataAccess.IsOnline(false);
        }

        /// <summary>
        /// All four parameters are ignored: each call downloads whatever is waiting remotely and
        /// renames matching PDFs in the inbox, returning no rows.
        /// </summary>
        public DataTable GetUpdatesFor(string tableName, string uniqueKeyField, object hotStamp, int pageNumber)
        {
            // With ClientCode ABC this gives InterPartner~CV19_LWP~ABC~, so the search below
            // matches InterPartner~CV19_LWP~ABC~*.pdf and skips files already renamed to .Pending
            // or marked .ISSUE.
            string filePattern = FileNameStartsWith + "~" + Settings.ClientCode + "~";
            // Downloading first means files fetched by this call are renamed in the same call.
            DataAccess.DownloadAndRemoveFiles(Settings.MoveItResultsOutFolder, InboxLocation);
            var files = Directory.GetFiles(InboxLocation, filePattern + "*.pdf");
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                try
                {
                    var newFileName = RenameFileFromClient(fileName);
                    // An empty name means the file had fewer than 11 tilde parts; it is set aside
                    // as .ISSUE so later searches stop matching it. If an .ISSUE file of that name
                    // already exists, File.Move throws and the catch block replaces it.
                    if (string.IsNullOrEmpty(newFileName))
                    {
                        var destFile = Path.ChangeExtension(file, ".ISSUE");
                        File.Move(file, destFile);
                        continue;
                    }
                    var destFileName = Path.Combine(InboxLocation, newFileName);
                    // Deleting first lets a re-delivered result replace the earlier copy, since
                    // File.Move throws when the destination exists.
                    if (File.Exists(destFileName)) File.Delete(destFileName);
                    File.Move(file, destFileName);
                }
                catch (Exception e)
                { 
                    // If this move also throws, the exception leaves the loop and GetUpdatesFor,
                    // and the remaining files wait for the next call.
                    var destFile = Path.ChangeExtension(file, ".ISSUE");
                    if (File.Exists(destFile)) File.Delete(destFile);
                    File.Move(file, destFile);
                    Logger.LogError($"There was an error with retrieving files from the FTP:\nError: {e.Message}\nFile: {fileName}\nStack: ClientAccess.GetUpdatesFor");
                }
            }
            return new DataTable(); //files from FTP do not need to contain pages of data
        }

        public void CleanUpIfNeeded()
        {
        }

        /// <summary>
        /// The journal key is used directly as a file path; File.Delete raises no error when the
        /// file is already gone.
        /// </summary>
        public void SetArchiveJournalRecord(string journalKey)
        {
            File.Delete(journalKey);
        }

        public void SetProcessingJournalRecord(string journalKey)
        {
        }

        /// <summary>
        /// This lookup and those that follow through GetStaticDataInfo return null rows, empty
        /// tables, an empty string or success, so this client supplies no facility, test, contact,
        /// patient or report data.
        /// </summary>
        public DataRow GetFacilityInfo(string uniqueKey)
        {
            return null;
        }

        public DataTable GetActiveFacilities(int pageNumber)
        {
            return new DataTable();
        }

        public DataTable GetTestsForOrder(string folderNo)
        {
            return new DataTable();
        }

        public DataRow GetTestInfo(string clientUniqueKey)
        {
            return null;
        }

        public DataTable GetAllTests(int pageNumber)
        {
            return new DataTable();
        }

        public DataTable GetUpdatesForTest(object hotStamp, int pageNumber)
        {
            return new DataTable();
        }

        public DataRow GetContactInfo(string clientUniqueKey)
        {
            return null;
        }

        public DataTable GetContactsForFacility(string rasClientID, int page)
        {
            return new DataTable();
        }

        public DataTable GetContactsForTestOrder(string folderNo)
        {
            return new DataTable();
        }

        public DataTable GetPatientsForFacility(string rasClientId, int pageNumber)
        {
            return new DataTable();
        }

        public DataTable GetPatientInsurance(string patientId)
        {
            return new DataTable();
        }

        public DataRow GetPatientInfo(string patientId)
        {
            return null;
        }

        public MessageResponse BeforeUpdateToTestOrder(string clientKey)
        {
            return MessageResponse.IsSuccessful();
        }

        public DataTable GetTestsForTestOrder(TestOrderInfo to)
        {
            return new DataTable();
        }

        public DataTable GetTestOrdersForFacility(string rasClientId, int pageNumber)
        {
            return new DataTable();
        }

        public DataRow GetTestOrder(string clientUniqueKey)
        {
            return null;
        }

        public DataRow GetReportInfo(string clientUniqueKey)
        {
            return null;
        }

        public DataTable GetReportsForTestOrder(TestOrderInfo to)
        {
            return new DataTable();
        }

        public string GetReport(string starDoc)
        {
            return string.Empty;
        }

        public DataRow GetStaticDataInfo(string clientUniqueKey)
        {
            return null;
        }

        /// <summary>
        /// Loads the table first, so a missing StaticData.xml throws here for every category. The
        /// comparison is case-sensitive, and a match returns the whole table, not only rows whose
        /// Category is Race; any other category gets a new empty table.
        /// </summary>
        public DataTable GetStaticDataFor(string category)
        {
            GetStaticDataTable();

            if (category == "Race")
                return StaticDataTable;
            else
                return new DataTable();
        }

        public DataTable GetStaticDataTable()
        {
            if (StaticDataTable == null)
            {
                string path = Path.Combine(Common.AppPath, "StaticData.xml");
                // Nothing is cached when the file is missing, so each later call checks the path
                // again.
                if (!File.Exists(path)) throw new Exception("Missing StaticData.xml!!!!");
                // The columns are defined before ReadXml so the data loads into this fixed schema,
                // with ID and Sorter read as integers. If ReadXml throws, the field already holds
                // this empty table, and later calls return it without reading the file.
                StaticDataTable = new DataTable("StaticData");
                StaticDataTable.Columns.Add("ID", typeof(int));
                StaticDataTable.Columns.Add("Category", typeof(string));
                StaticDataTable.Columns.Add("Display", typeof(string));
                StaticDataTable.Columns.Add("Key", typeof(string));
                StaticDataTable.Columns.Add("Sorter", typeof(int));
                StaticDataTable.AcceptChanges();
                StaticDataTable.ReadXml(path);
                // AcceptChanges marks the loaded rows as Unchanged, so they carry no pending-add
                // state.
                StaticDataTable.AcceptChanges();
            }
            return StaticDataTable;
        }

        /// <summary>
        /// Both columns take DataTable's default type of string; the table starts with no rows.
        /// </summary>
        public DataTable CreateResultsTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("KeyField");
            dt.Columns.Add("Source");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Splits the name on tildes and needs at least 11 parts; parts past index 10 are ignored.
        /// For InterPartner~CV19_LWP~ABC~x~P~E~D~y~ORD1~RPT~U1.pdf it returns
        /// ORD1.U1.D.RPT.pdf.Pending, built from parts 8, 10, 6 and 9.
        /// </summary>
        private string RenameFileFromClient(string fileName)
        {
            string[] fileParts = fileName.Split('~');
            if (fileParts.Length < 11)
            {
                Logger.LogError("The file " + fileName + " is not named in the correct format!  Please check on the file.");
                return string.Empty;

            }
            else
            {
                string sender = fileParts[2];
                string receiver = fileParts[2];
                string provider = fileParts[4];
                string environment = fileParts[5];
                string dateToModify = fileParts[6];
                string orderKey = fileParts[8];
                string reportType = fileParts[9];

                string idWithExtension = fileParts[10];
                // Only the text between the first and second dot becomes the extension, so
                // U1.v2.pdf gives uniqueKey U1 and extension v2; a part with no dot would throw
                // here, which GetUpdatesFor catches.
                string uniqueKey = idWithExtension.Split('.')[0];
                string extension = idWithExtension.Split('.')[1];
                
             

                // The .Pending ending keeps the renamed file out of GetUpdatesFor's *.pdf search
                // on later calls.
                string convertedFileName = $"{orderKey}.{uniqueKey}.{dateToModify}.{reportType}.{extension}.Pending";

                return convertedFileName;
            }
        }

        /// <summary>
        /// Each run scans the outbox repeatedly, uploading every .Order file as a stripped JSON
        /// copy, and stops when a pass sends nothing or the server is found offline.
        /// </summary>
        protected virtual void SendToFTP(Object state)
        {
            if (_isRunning) return;
            _isRunning = true;
            try
            {
                DataAccess.IsOnline(true);
                // Leftover .Pending files in the outbox become .Order again here, before the loop,
                // so they are retried in the first pass.
                RedoPendingFiles();
                while (true)
                {
                    // The outbox is listed again on each pass, so .Order files that arrive during
                    // a pass are picked up by the next one.
                    var files = Directory.GetFiles(Common.OutboxLocation, "*.Order");
                    var pairs = new List<Dictionary<string, dynamic>>();
                    var sent = 0;
                    foreach (var file in files)
                    {
                        string newFile = null;
                        try
                        {
                            // A file that is not valid JSON or lacks a key entry throws here and
                            // goes to the catch block.
                            var jo = JSON.LoadFromFile<Dictionary<string, dynamic>>(file);
                            string key =jo["key"].ToString();
                            // The copy gets the settings' extension in lower case, for example
                            // .json, so it does not match the *.Order search.
                            newFile = CreateSendingFileName(key);
                            StripNotNeeded(jo);
                            // The stripped copy is what gets uploaded; the original .Order file
                            // stays untouched until the upload succeeds.
                            JSON.DumpToFile(newFile, jo);
                            var response = DataAccess.UploadFile(newFile, Settings.MoveItOrdersInFolder);

                            //if everything uploads we can remove the file from the local folder
                            File.Delete(newFile);
                            // The original is deleted only after a good response; a bad one throws
                            // so the catch block can choose between aborting the run and marking
                            // the file.
                            if (response.IsGood)
                                File.Delete(file);
                            else
                                throw new Exception("Error: File Upload failed!\nError: " + response.Message + "\nStack: ClientAccess.SendToFtp");
                            // Only successful uploads count toward the pass total that decides
                            // whether another pass runs.
                            sent++;
                        }
                        catch (Exception ex)
                        {
                            // When the server is offline, the upload copy is deleted, the order
                            // is kept for the next run, and the whole run is aborted, not just
                            // this file.
                            var rs = IsOnline();
                            if (!rs.IsGood)
                            {
                                if (newFile != null) File.Delete(newFile);
                                throw new Exception("FTP Offline with the following:\n\tError: " + rs.Message +
                                                    "\n\tStack:CientAccess.SendToFtp\n" + ex.ToString());
                            }

                            // Reached only when the server still answers: the error is logged and
                            // the order is renamed to .ERROR, replacing any earlier .ERROR file of
                            // that name, so later passes and runs no longer see it.
                            Common.Logger.LogError("ERROR: " + ex.Message + "\nFILE: " + Path.GetFileName(file) + "\nSTACK: " + ex.StackTrace);
                            var errorFile = Path.ChangeExtension(file, ".ERROR");
                            if (File.Exists(errorFile))
                                File.Delete(errorFile);
                            File.Move(file, errorFile);
                        }
                    }

                    // A pass that sent nothing leaves nothing more to send.
                    if (sent == 0) break;
                }
            }
            catch (Exception ex)
            {
                Common.Logger.LogError(ex);
                throw;
            }
            finally
            {
                // Clearing the flag in finally lets the next tick run even after a failed or
                // aborted run.
                _isRunning = false;
            }
        }

        /// <summary>
        /// Deletes every .Pending file in the outbox, ignoring any file that cannot be deleted.
        /// </summary>
        private void CleanPendingFiles()
        {
            var pendingFiles = Directory.GetFiles(Common.OutboxLocation, "*.Pending");
            foreach (var file in pendingFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// For example, A.Pending becomes A.Order, unless A.Order already exists, in which case the
        /// .Pending copy is deleted and the existing order kept. Errors on one file are ignored so
        /// the rest are still processed.
        /// </summary>
        private void RedoPendingFiles()
        {
            var pendingFiles = Directory.GetFiles(Common.OutboxLocation, "*.Pending");
            foreach (var file in pendingFiles)
            {
                try
                {
                    var destFile = Path.ChangeExtension(file, ".Order");
                    if (File.Exists(destFile))
                        File.Delete(file);
                    else
                        File.Move(file, destFile);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Relies on Newtonsoft.Json's DataTable converter, which expects a JSON array of objects,
        /// one per row.
        /// </summary>
        private DataTable jsonStringToTable(string jsonContent)
        {
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(jsonContent);
            return dt;
        }

        /// <summary>
        /// The delay is the time left until executionTime in milliseconds, for example 2000 for a
        /// time two seconds away; the action then runs as a continuation, and the caller gets
        /// nothing to wait on or to observe its exceptions through. A time already past gives a
        /// negative delay, which Task.Delay rejects when below -1.
        /// </summary>
        public void ScheduleAction(Action action, DateTime executionTime)
        {
            var t = Task.Delay((int)(executionTime - DateTime.Now).TotalMilliseconds);
            t.ContinueWith((x) => action());

        }

        /// <summary>
        /// With ClientCode ABC, Environment PROD, ExtensionType JSON and key K1, the path is the
        /// outbox plus
        /// InterPartner~CV19_LWP~AIMSPlatform~ABC~PROD~PROD~&lt;yyyyMMddHHmmss&gt;~STOP~K1.json.
        /// The prefix itself holds one tilde, so it fills the first two fields of the format below.
        /// </summary>
        private string CreateSendingFileName(string key)
        {
            string sender = GetSendingJurisdiction();

            string receiver = GetReceivingJurisdiction();

            string sendingEnv = GetSendingEnvironment();

            string receivingEnv = GetReceivingEnvironment();

            // Local time to the second, so two calls for the same key within one second give the
            // same path.
            string sendDate = DateTime.Now.ToString("yyyyMMddHHmmss");

            //Generic file name format: 
            //EnvironmentType~FileType~SENDINGJURISDICTION~RECEIVINGJURISDICTION~SENDINGENVIRONMENT~RECEIVINGENVIRONMENT~SENDINGDATETIME~FILETYPEIDENTIFIER~FILENAME

            string privacyFlag = "STOP";

            // ExtensionType must be set, since ToLower is called on it.
            var newFileName = $"{this.FileNameStartsWith}~{sender}~{receiver}~{sendingEnv}~{receivingEnv}~{sendDate}~{privacyFlag}~{key}.{Settings.ExtensionType.ToLower()}";


            var fileName = Path.Combine(Common.OutboxLocation, newFileName);
            return fileName;
        }

        /// <summary>
        /// The same prefix starts the names GetUpdatesFor searches for, followed there by the
        /// client code.
        /// </summary>
        private string FileNameStartsWith => "InterPartner~CV19_LWP";
        

        /// <summary>
        /// Both environments come from the one Environment setting, so the two name fields always
        /// match.
        /// </summary>
        private string GetReceivingEnvironment()
        {
            return Settings.Environment;
        }

        private string GetSendingEnvironment()
        {
            return Settings.Environment;
        }

        private string GetReceivingJurisdiction()
        {
            return Settings.ClientCode;
        }

        private string GetSendingJurisdiction()
        {
            return "AIMSPlatform";
        }

        private string GetUseCase()
        {
            return "CV19_LWP";
        }

        /// <summary>
        /// The dictionary is changed in place, and only the uploaded copy is affected, not the
        /// .Order file on disk. testsSelected is filled from v9Tests when absent, so an order with
        /// neither key throws here; facilityLimsId is required as well.
        /// </summary>
        private void StripNotNeeded(Dictionary<string, dynamic> jo)
        {
            List<string> notAllowed = new List<string>();

            foreach (var n in notAllowed)
                jo.Remove(n);

            if(!jo.ContainsKey("testsSelected"))
                jo.Add("testsSelected", jo["v9Tests"].ToString());

            if (jo.ContainsKey("patientDrugs"))
                jo.Remove("patientDrugs");
            if (jo.ContainsKey("patientTests"))
                jo.Remove("patientTests");
            if (jo.ContainsKey("patientErrors"))
                jo.Remove("patientErrors");
            if (jo.ContainsKey("physicianErrors"))
                jo.Remove("physicianErrors");
            if (jo.ContainsKey("patientCommentListing"))
                jo.Remove("patientCommentListing");
            if (jo.ContainsKey("physicianCommentListing"))
                jo.Remove("physicianCommentListing");
            // Any existing facilityClientKey is removed first because Dictionary.Add throws on a
            // duplicate key; the value is then always replaced by facilityLimsId as text.
            if(jo.ContainsKey("facilityClientKey"))
                jo.Remove("facilityClientKey");

            var key = jo["facilityLimsId"];
            jo.Add("facilityClientKey", key.ToString());
        }

        /// <summary>
        /// Builds the order model from PascalCase keys. Patient, sample and test fields are read
        /// without checks, so a missing key throws KeyNotFoundException, while each physician and
        /// specimen field is set only when its key exists. Most text values are upper-cased.
        /// </summary>
        private dynamic ConvertToVelvirexOrder(Dictionary<string, dynamic> info)
        {
            order model = new order();
            model.eorder_body = new eorder_body();
            model.eorder.paper_order_validator = Convert.ToString(info["Key"]);
            model.eorder.description = Convert.ToString(info["Key"]);
            // Convert.ToDateTime parses with the current culture, and the result is written back
            // as yyyy-MM-dd.
            model.eorder_body.sample.collection_date = Convert.ToDateTime(info["DateCollected"]).ToString("yyyy-MM-dd");
            model.eorder_body.sample.client_reference = Convert.ToString(info["cdcSpecial"])?.ToUpper();
            
            model.eorder_body.patient.last_name = Convert.ToString(info["PatientLastName"]).ToUpper();
            model.eorder_body.patient.first_name = Convert.ToString(info["PatientFirstName"]).ToUpper();
            model.eorder_body.patient.middle_name = Convert.ToString(info["PatientMiddleName"]).ToUpper();
            model.eorder_body.patient.address.street_address = Convert.ToString(info["PatientAddress"]).ToUpper();
            model.eorder_body.patient.address.multiple_unit = Convert.ToString(info["PatientAddress2"]).ToUpper();
            model.eorder_body.patient.address.city = Convert.ToString(info["PatientCity"]).ToUpper();
            model.eorder_body.patient.address.state = Convert.ToString(info["PatientState"]).ToUpper();
            model.eorder_body.patient.address.zip_code = Convert.ToString(info["PatientZipCode"]).ToUpper();
            model.eorder_body.patient.address.email = Convert.ToString(info["PatientEmail"]).ToUpper();
            model.eorder_body.patient.address.home_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneMain"])).ToUpper();
            model.eorder_body.patient.address.cell_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneSecondary"])).ToUpper();
            model.eorder_body.patient.address.fax_phone = ConvertPhoneNumber(Convert.ToString(info["PatientPhoneFax"])).ToUpper();

            model.eorder_body.patient.birth_date = Convert.ToDateTime(info["PatientDateOfBirthString"]).ToString("yyyy-MM-dd");
            model.eorder_body.patient.ethnicity.term = Convert.ToString(info["PatientEthnicity"]).ToUpper();
            model.eorder_body.patient.ethnicity.description = Convert.ToString(info["PatientEthnicityDescription"]).ToUpper();
            // The check ignores case, so Unknown or UNKNOWN leaves both gender fields unset.
            if (info["PatientGender"].ToString().ToLower() != "unknown")
            {
                model.eorder_body.patient.gender.term = Convert.ToString(info["PatientGender"]).ToUpper();
                model.eorder_body.patient.gender.description = Convert.ToString(info["PatientGenderDescription"]).ToUpper();
            }
            model.eorder_body.patient.race.term = Convert.ToString(info["PatientRace"]).ToUpper();
            model.eorder_body.patient.race.description = Convert.ToString(info["PatientRaceDescription"]).ToUpper();

            model.eorder_body.organization.name = Convert.ToString(info["FacilityName"]).ToUpper();

            if (info.ContainsKey("PhysicianLastName"))
                model.eorder_body.provider.last_name = Convert.ToString(info["PhysicianLastName"]).ToUpper();
            if (info.ContainsKey("PhysicianFirstName"))
                model.eorder_body.provider.first_name = Convert.ToString(info["PhysicianFirstName"]).ToUpper();
            if (info.ContainsKey("PhysicianNpi"))
                model.eorder_body.provider.npi = Convert.ToString(info["PhysicianNpi"]).ToUpper();
            if (info.ContainsKey("PhysicianAddress"))
                model.eorder_body.provider.address.street_address = Convert.ToString(info["PhysicianAddress"]).ToUpper();
            if (info.ContainsKey("PhysicianAddress2"))
                model.eorder_body.provider.address.multiple_unit = Convert.ToString(info["PhysicianAddress2"]).ToUpper();
            if (info.ContainsKey("PhysicianCity"))
                model.eorder_body.provider.address.city = Convert.ToString(info["PhysicianCity"]).ToUpper();
            if (info.ContainsKey("PhysicianState"))
                model.eorder_body.provider.address.state = Convert.ToString(info["PhysicianState"]).ToUpper();
            if (info.ContainsKey("PhysicianZipCode"))
                model.eorder_body.provider.address.zip_code = Convert.ToString(info["PhysicianZipCode"]).ToUpper();
            if (info.ContainsKey("PhysicianPhoneMain"))
                model.eorder_body.provider.address.work_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneMain"])).ToUpper();
            if (info.ContainsKey("PhysicianPhoneSecondary"))
                model.eorder_body.provider.address.home_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneSecondary"])).ToUpper();
            if (info.ContainsKey("PhysicianPhoneFax"))
                model.eorder_body.provider.address.fax_phone = ConvertPhoneNumber(Convert.ToString(info["PhysicianPhoneFax"])).ToUpper();
            if (info.ContainsKey("PhysicianEmail"))
                model.eorder_body.provider.address.email = Convert.ToString(info["PhysicianEmail"]).ToUpper();

            // The order carries exactly one test, named from V9Tests and coded from V9TestCodes.
            test test = new test();
            test.name = new code_element() 
            { 
                description = Convert.ToString(info["V9Tests"]),
                term = Convert.ToString(info["V9TestCodes"]),
                coding_system = "LN" 
            };
            test.placer_order_num = Convert.ToString(info["Key"]).ToUpper();
            if (info.ContainsKey("SpecimenType"))
                test.sample_type.term = Convert.ToString(info["SpecimenType"]).ToUpper();
            if (info.ContainsKey("SpecimenTypeDisplay"))
                test.sample_type.description = Convert.ToString(info["SpecimenTypeDisplay"]).ToUpper();

            if (test.name.description == "Influenza SARS-CoV-2 PCR (COVID-19)")
                test.name.coding_system = "LN";
            
            if (test.name.description == "Influenza and SARS-CoV-2 PCR (COVID-19)")
                test.name.coding_system = "LN";
           
            // The sample type's coding system is set after the optional specimen fields and
            // applies even when neither was present.
            test.sample_type.coding_system = "OI";

            if (info.ContainsKey("SpecimenTypeOther"))
                test.sample_source_other = Convert.ToString(info["SpecimenTypeOther"]).ToUpper();
            

            model.eorder_body.test = new test[] { test } ;

            model.eorder_link = new eorder_link_item[0];

            return model;
        }

        /// <summary>
        /// Formats a run of ten digits as three/three-four: 5551234567 becomes 555/123-4567, and
        /// 15551234567 becomes 155/512-34567 because matching starts at the first digit. Input with
        /// separators, such as (555) 123-4567, has no ten-digit run and is returned unchanged;
        /// Regex.Replace throws on null.
        /// </summary>
        private string ConvertPhoneNumber(string phone)
        {
            var pattern = @"(\d{3})(\d{3})(\d{4})";
            var replacement = "$1/$2-$3";
            var result = Regex.Replace(phone, pattern, replacement);
            return result;
        }

        /// <summary>
        /// The serializer is always built for order, whatever type the argument has.
        /// </summary>
        private string ConvertToXML(object model)
        {
            var serializer = new XmlSerializer(typeof(order));
            
            StringBuilder sb = new StringBuilder();
            
            // I'm using a using statement for my XmlWriter due to 
            //  it being IDisposable - allow to dispose the XmlWriter when done.
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
            {
                // A writer over a StringBuilder declares utf-16 in the XML declaration whatever
                // Encoding is set, which is why SubmitNewOrder strips that attribute.
                serializer.Serialize(writer, model);
            }
            return sb.ToString();
        }

        public MessageResponse SubmitNewOrder(Dictionary<string, dynamic> slimOrder, Dictionary<string, dynamic> fullOrder)
        {
            string orderKey = Convert.ToString(slimOrder["Key"]);
            // The path is built before try so the finally block can remove the local file on every
            // exit, success or failure.
            string orderFilePath = CreateSendingFileName(orderKey);

            try
            {
     
                dynamic velvirexOrder = ConvertToVelvirexOrder(slimOrder);

                string sendingToB2B = ConvertToXML(velvirexOrder);
                // Turns <?xml version="1.0" encoding="utf-16"?> into <?xml version="1.0"?>, so the
                // declaration no longer names UTF-16.
                sendingToB2B = sendingToB2B.Replace(" encoding=\"utf-16\"?>", "?>");

                // File.WriteAllText without an encoding writes UTF-8 with no byte order mark.
                File.WriteAllText(orderFilePath, sendingToB2B);

                var response = DataAccess.UploadFile(orderFilePath, Settings.MoveItOrdersInFolder);
                // A bad response throws to the caller; the finally block still deletes the local
                // file first.
                if (!response.IsGood)
                    throw new Exception("Error sending order to the FTP!\n\tOrder: " + orderKey + "\n\tError: " + response.Message + "\n\tStack: ClientAccess.SubmitNewOrder");
                return response;
            }
            finally
            {
                if(File.Exists(orderFilePath)) File.Delete(orderFilePath);
            }
            
        }

        public MessageResponse ModifyRecords(string repoName, Dictionary<string, dynamic> slimModel, Dictionary<string, dynamic> fullModel)
        {
            return MessageResponse.IsSuccessful(); // no updates to records are allowed
        }

        public DataTable GetSamplePoints(string rasClientID, int page)
        {
            return new DataTable();
        }

        public DataRow GetOrderResultInfo(string clientUniqueKey)
        {
            return null;
        }

        public DataTable GetOrderResultsForTestOrder(TestOrderInfo to)
        {
            return new DataTable();
        }

        /// <summary>
        /// Orders without a patient are never accepted.
        /// </summary>
        public bool CanProcessWithoutPatient(DataRow row)
        {
            return false;
        }

        public DataRow GetSupplyOrderInfo(string clientUniqueKey)
        {
            return null;
        }
    }
}
