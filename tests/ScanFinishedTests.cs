namespace SCANCTRLLib.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SCANCTRLLib.Stubs;
    using Xunit;

    /// <summary>
    /// ScanFinished through the library's provider, with the stand-in as the control. No test
    /// takes the last handler off: that remove releases the connection point through COM, which
    /// this machine does not have.
    /// </summary>
    public class ScanFinishedTests : IDisposable
    {
        private readonly ScanCtrlStandIn control = new ScanCtrlStandIn("Document camera");
        private readonly List<string> reports = new List<string>();
        private readonly string page = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pgm");
        /// <summary>
        /// Kept in fields so each -= passes the very delegate that += added; a new lambda would not
        /// compare equal and would remove nothing.
        /// </summary>
        private readonly _DScanCtrlEvents_ScanFinishedEventHandler first;
        private readonly _DScanCtrlEvents_ScanFinishedEventHandler second;

        public ScanFinishedTests()
        {
            this.first = filename => this.reports.Add("first " + filename);
            this.second = filename => this.reports.Add("second " + filename);
            this.control.OpenDevice();
        }

        public void Dispose()
        {
            File.Delete(this.page);
        }

        private _DScanCtrlEvents_Event Events
        {
            get { return this.control; }
        }

        private string[] ScanOnce()
        {
            this.reports.Clear();
            Assert.True(this.control.Scan(this.page));
            return this.reports.ToArray();
        }

        [Fact]
        public void EverySubscribedHandlerHearsEachScannedFile()
        {
            string other = this.page + ".2.pgm";
            this.Events.ScanFinished += this.first;
            this.Events.ScanFinished += this.second;

            Assert.True(this.control.Scan(this.page));
            Assert.True(this.control.Scan(other));
            // Dispose deletes only page, so the second file is removed here.
            File.Delete(other);

            Assert.Equal(new[] { "first " + this.page, "second " + this.page, "first " + other, "second " + other }, this.reports);
        }

        [Fact]
        public void RemoveDetachesOneSubscriptionOfThatHandlerOnly()
        {
            this.Events.ScanFinished += this.first;
            this.Events.ScanFinished += this.second;
            this.Events.ScanFinished += this.first;
            Assert.Equal(new[] { "first " + this.page, "second " + this.page, "first " + this.page }, this.ScanOnce());

            this.Events.ScanFinished -= this.second;
            Assert.Equal(new[] { "first " + this.page, "first " + this.page }, this.ScanOnce());

            // Only one of the two first subscriptions goes, so one report is left.
            this.Events.ScanFinished -= this.first;
            Assert.Equal(new[] { "first " + this.page }, this.ScanOnce());
        }

        [Fact]
        public void RemovingAHandlerNotAddedChangesNothing()
        {
            // Neither remove here matches an advised sink.
            this.Events.ScanFinished -= this.first;
            this.Events.ScanFinished += this.first;
            this.Events.ScanFinished -= this.second;

            Assert.Equal(new[] { "first " + this.page }, this.ScanOnce());
        }

        [Fact]
        public void DisposeUnadvisesEverySinkAndALaterAddJoinsAgain()
        {
            this.Events.ScanFinished += this.first;
            this.Events.ScanFinished += this.first;
            this.control.Dispose();
            // Both sinks were unadvised, so the scan reports nothing; the next add advises afresh.
            Assert.Empty(this.ScanOnce());

            this.Events.ScanFinished += this.second;
            Assert.Equal(new[] { "second " + this.page }, this.ScanOnce());
        }
    }
}
