using System;
using System.IO;
using System.Runtime.Serialization;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using TValueApp.Infrastructure;

namespace TValue.Tests
{
    /// <summary>
    /// Base of the tests that use the engine's workspace, which is one per process: each test has
    /// its own folder for TValue6.wks and starts with a fresh workspace. The derived classes share
    /// the "Workspace" collection so that they never run at the same time.
    /// </summary>
    public abstract class WorkspaceTest : IDisposable
    {
        protected readonly string folder;

        protected WorkspaceTest()
        {
            folder = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Workspace.DataFolder = folder;
            Workspace.Reset();
        }

        public virtual void Dispose()
        {
            Workspace.Reset();
            Directory.Delete(folder, true);
        }

        /// <summary>A document that is not a parent, so it is made behind the licence check.</summary>
        protected static TValueDocument NewDocument()
        {
            return Workspace.SingletonInstance.CreateTValueDocument(false, true, 1L);
        }

        /// <summary>A new document at this annual rate, compounded monthly, Normal method, 365-day year.</summary>
        protected static TValueDocument NewDocument(double rate)
        {
            TValueDocument doc = NewDocument();
            doc.CashFlowMatrix.NominalAnnualRate = rate;
            doc.CashFlowMatrix.Compounding = TVCompoundPeriod.Monthly;
            doc.ComputeSettings.ComputeMethod = TVComputeMethod.Normal;
            doc.ComputeSettings.YearLength = TVYearLength.Y365;
            return doc;
        }

        protected static CashFlowLine Line(TValueDocument doc, string eventName, double amount, int number, DateTime date)
        {
            CashFlowLine line = doc.CashFlowMatrix.CashFlowLines.Add();
            line.CustomEvent = doc.CashFlowSettings.CustomEvents.GetEventByName(eventName);
            line.Amount = amount;
            line.Number = number;
            line.Date = date;
            return line;
        }

        /// <summary>The payment that amortizes the loan at rate i per period: P i / (1 - (1 + i)^-n).</summary>
        protected static double Annuity(double loan, double rate, int count)
        {
            return loan * rate / (1 - Math.Pow(1 + rate, -count));
        }

        /// <summary>
        /// A window's engine service holding this document. The service's own constructor asks
        /// for a parent document, which needs a licence; the tests work behind the licence, so the
        /// service is made without its constructor and holds a document that is not a parent.
        /// </summary>
        protected static SingletonTValueEngineService Service(TValueDocument doc)
        {
            var service = (SingletonTValueEngineService)FormatterServices.GetUninitializedObject(typeof(SingletonTValueEngineService));
            typeof(SingletonTValueEngineService).GetProperty("MyWorkspace").SetValue(service, Workspace.SingletonInstance, null);
            service.MyParentDocument = doc;
            return service;
        }
    }
}
