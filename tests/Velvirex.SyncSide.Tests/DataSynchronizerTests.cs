/*
 * Checks that the fixture's setup fills the static Common values and that SaveSettings writes to
 * the file the settings load from. It then checks that PDF result files in the Inbox become
 * journals, which approve matching test orders and return report objects. Each test resets the
 * shared fixture first, because Common is static and every test in the collection sees one Inbox.
 */
using LWP.Business.Entity;
using LWP.Business.Enums;

using Newtonsoft.Json.Linq;

namespace Velvirex.SyncSide.Tests;

[Collection("MoveIT")]
public class DataSynchronizerTests
{
    private readonly MoveItFixture _fixture;

    public DataSynchronizerTests(MoveItFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    [Fact]
    public void Setup_FillsCommonAndSaveSettingsWritesWhereTheyLoad()
    {
        var settingsFile = Path.Combine(AppContext.BaseDirectory, "Velvirex.Settings.Json");
        var assemblyFolder = Path.GetDirectoryName(typeof(DataSynchronizer).Assembly.Location);

        Assert.Equal(MoveItFixture.AppId, Common.ClientId);
        Assert.Same(_fixture.Core, Common.Core);
        Assert.Same(_fixture.Logger, Common.Logger);
        Assert.Equal(Path.Combine(assemblyFolder, "sFtp", MoveItFixture.AppId, "Inbox"), Common.InboxLocation);
        // The fixture set Address only on the in-memory settings, so the file still holds the
        // defaults written at first read, and its Address stays null until SaveSettings runs.
        Assert.Null((string)JObject.Parse(File.ReadAllText(settingsFile))["Address"]);

        Common.SaveSettings();

        Assert.Equal(_fixture.Url, (string)JObject.Parse(File.ReadAllText(settingsFile))["Address"]);
    }

    [Fact]
    public void ResultJournals_ApproveTheOrderAndCarryTheReport()
    {
        var earlier = new DateTime(2020, 1, 2, 3, 4, 5);
        _fixture.Core.Upsert("TestOrder", new TestOrderInfo { Key = "ORD1" }, false);
        _fixture.Core.Upsert("TestOrder", new TestOrderInfo { Key = "ORD2", DateApproved = earlier }, false);
        var pdf = new byte[] { 1, 2, 3, 4 };
        // Names follow order.specimen.timestamp.result: ORD1 has a valid timestamp, ORD2 an
        // unparseable one, and ORD3 has no stored order.
        foreach (var name in new[] { "ORD1.SPEC1.20261201101500.NEG", "ORD2.SPEC2.notadate.POS", "ORD3.SPEC3.20261201101500.NEG" })
            File.WriteAllBytes(Path.Combine(Common.InboxLocation, name + ".pdf.Pending"), pdf);
        var sync = _fixture.Synchronizer;

        // Sorting by specimen key puts the reports for SPEC1, SPEC2 and SPEC3 at indexes 0, 1 and
        // 2.
        var journals = sync.GetNextJournals().OrderBy(j => j.ItemKey).ToList();
        var reports = journals.Select(j => sync.UpdateCoreJournalItem(j, null)).ToList();

        Assert.Equal(new[] { "SPEC1", "SPEC2", "SPEC3" }, journals.Select(j => j.ItemKey));
        var ord1 = _fixture.Core.Get<TestOrderInfo>("TestOrder", "ORD1");
        Assert.Equal(TestOrderStatus.Approved, ord1.Status);
        Assert.Equal("Pending", ord1.Outcome);
        Assert.Equal("NEG", ord1.OutcomePending);
        Assert.Equal("SPEC1", ord1.SpecimenId);
        // The timestamp 20261201101500 reads as yyyyMMddHHmmss, which gives 2026-12-01 10:15:00.
        Assert.Equal(new DateTime(2026, 12, 1, 10, 15, 0), ord1.DateApproved);
        Assert.Equal("Final", (string)reports[0]["TypeOfReport"]);
        Assert.Equal("ORD1", (string)reports[0]["AttachedToKey"]);
        Assert.Equal(pdf, reports[0]["AttachmentFileBytes"].ToObject<byte[]>());
        var ord2 = _fixture.Core.Get<TestOrderInfo>("TestOrder", "ORD2");
        Assert.Equal(TestOrderStatus.Approved, ord2.Status);
        // An unparseable timestamp keeps the earlier approval date, but the order is still
        // approved.
        Assert.Equal(earlier, ord2.DateApproved);
        // No TestOrder with key ORD3 exists, so its journal yields a null report.
        Assert.Null(reports[2]);

        // Archiving each journal's record removes its .pdf.Pending file from the Inbox.
        foreach (var journal in journals) sync.DataAccess.SetArchiveJournalRecord(journal.JournalRecordKey);

        Assert.Empty(Directory.GetFiles(Common.InboxLocation));
    }
}
