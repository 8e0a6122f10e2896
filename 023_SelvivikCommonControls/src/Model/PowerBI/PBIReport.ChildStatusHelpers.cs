/*
 * Holds per-child helpers for the report: instance methods that stamp a PBITestCaseBase with an
 * error, failed, BUG or in-progress state, and static one-line selectors and predicates over
 * PageId, IsSelected, IsMissing, Children and the status fields. Most mutators follow one pattern:
 * clear IsSaved, set Access and a status, drop cached benchmark or run data, and copy this
 * report's Message or Run_Message, led by a newline and a space, onto the child or back onto the
 * report itself. Benchmark-side mutators fill BenchmarkResult from the shared error-message
 * collection under code 0xBIV257 and blank BenchmarkUpdate. The static members only read state.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Serialization;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// Access is set to Error while final_status is set to Failed, unlike the BUG variants
        /// further down, which set both to BUG.
        /// </summary>
        private void cav(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.Error;
            p.final_status = RunStatus.Failed;
            // GetMessage's result is converted with ToString, so a null result would throw
            // NullReferenceException here.
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            // Copies the report's own Message onto the child with a prefix; for example, a Message
            // of "timeout" becomes a newline, a space, then "timeout" on the child.
            p.Message = Environment.NewLine + " " + Message;
        }

        /// <summary>
        /// One-argument selectors and predicates that fit a Func&lt;PBITestCaseBase, T&gt;; several
        /// pairs are identical, such as cax and cay.
        /// </summary>
        private static string caw(PBITestCaseBase p) => p.PageId;

        private static bool cax(PBITestCaseBase p) => p.IsSelected;

        private static bool cay(PBITestCaseBase p) => p.IsSelected;

        /// <summary>
        /// Returns the child's Children, which allows nested children to be flattened by one level.
        /// </summary>
        private static IEnumerable<PBITestCaseBase> caz(PBITestCaseBase p) => p.Children;

        /// <summary>
        /// Tests final_status for Error; cbb and cbc repeat the pair for Failed.
        /// </summary>
        private static bool cba(PBITestCaseBase r) => r.final_status == RunStatus.Error;

        private static IEnumerable<PBITestCaseBase> cbb(PBITestCaseBase p) => p.Children;

        private static bool cbc(PBITestCaseBase r) => r.final_status == RunStatus.Failed;

        /// <summary>
        /// Returns a child to an in-progress run: load time resets to 0, and RunEndTime takes the
        /// local clock at the moment of the call. cbe makes the same assignments in a different
        /// order, so both end in the same state.
        /// </summary>
        private void cbd(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Run_status = RunStatus.InProgress;
            p.Run_Message = Environment.NewLine + " " + Run_Message;
            p.RunData = null;
            p.RunFiltersData = null;
            p.RunLoadTime = 0d;
            p.RunEndTime = DateTime.Now;
        }

        private void cbe(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.RunLoadTime = 0d;
            p.Run_status = RunStatus.InProgress;
            p.Run_Message = Environment.NewLine + " " + Run_Message;
            p.RunData = null;
            p.RunFiltersData = null;
            p.RunEndTime = DateTime.Now;
        }

        /// <summary>
        /// Flags a run error but keeps RunData and RunFiltersData; cbg also clears RunData and uses
        /// the report's Message instead of Run_Message.
        /// </summary>
        private void cbf(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.Error;
            p.Run_status = RunStatus.Error;
            p.Run_Message = Environment.NewLine + " " + Run_Message;
        }

        private void cbg(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.Error;
            p.Run_status = RunStatus.Error;
            p.RunData = null;
            p.Run_Message = Environment.NewLine + " " + Message;
        }

        private static string cbh(PBITestCaseBase p) => p.PageId;

        private static bool cbi(PBITestCaseBase p) => p.IsSelected;

        private static bool cbj(PBITestCaseBase p) => p.IsSelected;

        private static bool cbk(PBITestCaseBase p) => p.IsSelected;

        private static bool cbl(PBITestCaseBase p) => p.IsSelected;

        private static IEnumerable<PBITestCaseBase> cbm(PBITestCaseBase p) => p.Children;

        /// <summary>
        /// Run-side counterparts of cba and cbc that test Run_status instead of final_status.
        /// </summary>
        private static bool cbn(PBITestCaseBase r) => r.Run_status == RunStatus.Error;

        private static IEnumerable<PBITestCaseBase> cbo(PBITestCaseBase p) => p.Children;

        private static bool cbp(PBITestCaseBase r) => r.Run_status == RunStatus.Failed;

        /// <summary>
        /// Sets both Access and final_status to BUG. cbr through cbu write the prefixed text to
        /// this report's own Message, so each call adds one more newline and space in front of it;
        /// cbw and cbx write it to the child's Message instead.
        /// </summary>
        private void cbr(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + " " + Message;
        }

        private void cbs(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + " " + Message;
        }

        private void cbt(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + " " + Message;
        }

        private void cbu(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + " " + Message;
        }

        /// <summary>
        /// The only mutator here that leaves IsSaved untouched.
        /// </summary>
        private void cbv(PBITestCaseBase p) => p.Settings = Settings;

        private void cbw(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            p.Message = Environment.NewLine + " " + Message;
        }

        private void cbx(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.BUG;
            p.final_status = RunStatus.BUG;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            p.Message = Environment.NewLine + " " + Message;
        }

        /// <summary>
        /// Requires the child to be both present and selected; cca checks selection alone.
        /// </summary>
        private static bool cby(PBITestCaseBase p) => !p.IsMissing && p.IsSelected;

        private static bool cbz(PBITestCaseBase p) => !p.IsMissing && p.IsSelected;

        private static bool cca(PBITestCaseBase p) => p.IsSelected;

        /// <summary>
        /// Marks empty data without touching final_status, and replaces this report's Message
        /// instead of adding to it, using the report's Name. For example, Name "Sales" gives a
        /// newline followed by "Empty Data returned for : Sales ". ccd is identical.
        /// </summary>
        private void ccb(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.Error;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + string.Format("Empty Data returned for : {0} ", Name);
        }

        private static bool ccc(PBITestCaseBase p) => !p.IsMissing && p.IsSelected;

        private void ccd(PBITestCaseBase p)
        {
            p.IsSaved = false;
            p.Access = RunStatus.Error;
            p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
            p.BenchmarkUpdate = string.Empty;
            p.BenchmarkData = null;
            Message = Environment.NewLine + string.Format("Empty Data returned for : {0} ", Name);
        }

        /// <summary>
        /// Repeats the Children flattening and the final_status tests of caz through cbc.
        /// </summary>
        private static IEnumerable<PBITestCaseBase> cce(PBITestCaseBase p) => p.Children;

        private static bool ccf(PBITestCaseBase r) => r.final_status == RunStatus.Error;

        private static IEnumerable<PBITestCaseBase> ccg(PBITestCaseBase p) => p.Children;

        private static bool cch(PBITestCaseBase r) => r.final_status == RunStatus.Failed;
    }
}
