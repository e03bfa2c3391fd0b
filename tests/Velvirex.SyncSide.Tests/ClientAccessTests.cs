/*
 * Tests the client side against the MoveIT server fixture: order submission, sending queued outbox
 * orders, fetching result files, the login check, static tables and scheduled actions. The
 * "MoveIT" collection makes xUnit run them one at a time against one shared MoveItFixture. The
 * constructor, which xUnit calls for each test, resets the fixture first. Each test lays out files
 * in the server's folders or in Common's outbox, calls the code, then checks which files ended up
 * where and what they hold.
 */
using System.Xml.Linq;

using CORE.RequestAndResponses;

using Newtonsoft.Json.Linq;

namespace Velvirex.SyncSide.Tests;

[Collection("MoveIT")]
public class ClientAccessTests
{
    private readonly MoveItFixture _fixture;

    public ClientAccessTests(MoveItFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    /// <summary>
    /// Exposes the protected SendToFTP so a test can run one send pass directly.
    /// </summary>
    private class UploadingClientAccess : ClientAccess
    {
        public void Send() => SendToFTP(null);
    }

    [Fact]
    public void SubmitNewOrder_UploadsTheXmlOrderThroughTemp()
    {
        // Fields the test does not check are all "x"; the ones set below carry the values traced
        // into the XML.
        var order = new[] { "cdcSpecial", "PatientMiddleName", "PatientAddress", "PatientAddress2", "PatientCity", "PatientState", "PatientZipCode",
            "PatientEmail", "PatientPhoneSecondary", "PatientPhoneFax", "PatientEthnicity", "PatientEthnicityDescription", "PatientRace",
            "PatientRaceDescription", "FacilityName", "V9Tests", "V9TestCodes" }.ToDictionary(k => k, k => (dynamic)"x");
        order["Key"] = "ord-7";
        order["DateCollected"] = "2026-12-01";
        order["PatientLastName"] = "Doe";
        order["PatientFirstName"] = "Jane";
        order["PatientPhoneMain"] = "5551234567";
        order["PatientDateOfBirthString"] = "1980-05-17";
        order["PatientGender"] = "Unknown";

        var response = _fixture.Synchronizer.DataAccess.SubmitNewOrder(order, order);

        Assert.True(response.IsGood, response.Message);
        // TEMP being empty while OrdersIn holds the file shows the order was staged in TEMP and
        // then moved on.
        Assert.Empty(Directory.GetFiles(_fixture.Folder("TEMP")));
        var landed = Assert.Single(Directory.GetFiles(_fixture.Folder("OrdersIn")));
        Assert.EndsWith("~STOP~ord-7.xml", landed);
        var xml = XDocument.Load(landed);
        var patient = xml.Root.Element("eorder_body").Element("patient");
        // Values change on the way: "Doe" becomes "DOE", "5551234567" becomes "555/123-4567",
        // "ord-7" becomes "ORD-7", and gender "Unknown" gives no gender element.
        Assert.Equal("DOE", patient.Element("last_name").Value);
        Assert.Equal("555/123-4567", patient.Element("address").Element("home_phone").Value);
        Assert.Equal("1980-05-17", patient.Element("birth_date").Value);
        Assert.Equal("2026-12-01", xml.Root.Element("eorder_body").Element("sample").Element("collection_date").Value);
        Assert.Null(patient.Element("gender"));
        Assert.Equal("ORD-7", xml.Root.Element("eorder_body").Element("test").Element("placer_order_num").Value);
        Assert.Empty(Directory.GetFiles(Common.OutboxLocation));
    }

    [Fact]
    public async Task SendToFTP_UploadsQueuedOrdersAndSetsAsideBadOnes()
    {
        // a.Order and b.Pending are complete; c.Order lacks facilityLimsId and d.Order lacks key,
        // so those two are expected to be set aside as .ERROR and logged.
        File.WriteAllText(Path.Combine(Common.OutboxLocation, "a.Order"), "{\"key\":\"Q1\",\"facilityLimsId\":\"F1\",\"v9Tests\":\"T1\",\"patientDrugs\":[]}");
        File.WriteAllText(Path.Combine(Common.OutboxLocation, "b.Pending"), "{\"key\":\"Q2\",\"facilityLimsId\":\"F2\",\"v9Tests\":\"T2\"}");
        File.WriteAllText(Path.Combine(Common.OutboxLocation, "c.Order"), "{\"key\":\"Q3\",\"v9Tests\":\"T3\"}");
        File.WriteAllText(Path.Combine(Common.OutboxLocation, "d.Order"), "{\"facilityLimsId\":\"F4\",\"v9Tests\":\"T4\"}");

        // The send runs on a pool thread and must end within 30 seconds, so a hang fails the test
        // rather than stalling it.
        var send = Task.Run(new UploadingClientAccess().Send);
        Assert.Same(send, await Task.WhenAny(send, Task.Delay(TimeSpan.FromSeconds(30))));

        var sent = Directory.GetFiles(_fixture.Folder("OrdersIn")).Select(f => JObject.Parse(File.ReadAllText(f))).OrderBy(o => (string)o["key"]).ToList();
        // Sent orders are renamed on the way: facilityLimsId goes out as facilityClientKey and
        // v9Tests as testsSelected, and patientDrugs is dropped.
        Assert.Equal(new[] { "Q1", "Q2" }, sent.Select(o => (string)o["key"]));
        Assert.Equal(new[] { "F1", "F2" }, sent.Select(o => (string)o["facilityClientKey"]));
        Assert.Equal(new[] { "T1", "T2" }, sent.Select(o => (string)o["testsSelected"]));
        Assert.Null(sent[0]["patientDrugs"]);
        Assert.Equal(new[] { "c.ERROR", "d.ERROR" }, Directory.GetFiles(Common.OutboxLocation).Select(Path.GetFileName).Order());
        Assert.Contains(_fixture.Logger.Errors, e => e.Contains("c.Order"));
        Assert.Contains(_fixture.Logger.Errors, e => e.Contains("d.Order"));
    }

    [Fact]
    public void GetUpdatesFor_FetchesAndRenamesResults()
    {
        var pdf = new byte[] { 37, 80, 68, 70, 1, 2, 3 };
        // The long name's tilde fields are rearranged: ORD9, SPEC9, 20261201101500 and POS give
        // ORD9.SPEC9.20261201101500.POS.pdf.Pending. The short name, with only four fields, comes
        // in as .ISSUE instead.
        File.WriteAllBytes(Path.Combine(_fixture.Folder("ResultsOut"), "InterPartner~CV19_LWP~CLIENT1~AIMSPlatform~PROV~TEST~20261201101500~STOP~ORD9~POS~SPEC9.pdf"), pdf);
        File.WriteAllBytes(Path.Combine(_fixture.Folder("ResultsOut"), "InterPartner~CV19_LWP~CLIENT1~short.pdf"), pdf);

        Common.ClientAccess.GetUpdatesFor("RR_REPORT_DELIVERY_QUEUE", "", "", 0);

        Assert.Equal(new[] { "InterPartner~CV19_LWP~CLIENT1~short.ISSUE", "ORD9.SPEC9.20261201101500.POS.pdf.Pending" },
            Directory.GetFiles(Common.InboxLocation).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(Common.InboxLocation, "ORD9.SPEC9.20261201101500.POS.pdf.Pending")));
        Assert.Empty(Directory.GetFiles(_fixture.Folder("ResultsOut")));
    }

    [Fact]
    public void IsOnline_LogsInAndReportsAWrongPassword()
    {
        Assert.True(_fixture.Synchronizer.DataAccess.IsOnline().IsGood);

        // A second data access with a wrong password must fail, and the server's invalid_grant
        // text must reach its message.
        MessageResponse wrong = new MoveItDataAccess(_fixture.Url, MoveItFixture.User, "wrong").IsOnline();

        Assert.False(wrong.IsGood);
        Assert.Contains("invalid_grant", wrong.Message);
    }

    [Fact]
    public void GetStaticDataFor_ReturnsTheShippedRaceTable()
    {
        var race = _fixture.Synchronizer.DataAccess.GetStaticDataFor("Race");

        Assert.Equal(typeof(int), race.Columns["ID"].DataType);
        Assert.Equal(6, race.Rows.Count);
        Assert.Equal("White", race.Select("ID = 5")[0]["Display"]);
        // A category with no table gives an empty table rather than an error.
        Assert.Equal(0, _fixture.Synchronizer.DataAccess.GetStaticDataFor("Gender").Rows.Count);
    }

    [Fact]
    public void ScheduleAction_RunsTheActionAtTheGivenTime()
    {
        var ran = new ManualResetEventSlim();
        var start = DateTime.Now;

        Common.ClientAccess.ScheduleAction(ran.Set, start.AddMilliseconds(300));

        Assert.True(ran.Wait(TimeSpan.FromSeconds(5)));
        // The 250 ms bound, rather than 300, leaves slack for timer and clock precision, while the
        // 5-second wait bounds the test.
        Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(250));
    }
}
