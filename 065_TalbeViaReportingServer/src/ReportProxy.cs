/*
 * Wraps one FastReport report through its lifecycle. One constructor loads a template stream and
 * keeps the parameters in state NotReady. Another loads an already prepared stream from storage
 * and starts in state Ready. Prepare moves NotReady to Preparing and then to Ready: it applies the
 * storage connection through the storage's strategy, sets the parameters and runs FastReport, and
 * any exception turns into state Error instead of propagating. Cancel may arrive from another
 * thread, so every State write happens under _stateLock and Prepare re-checks for Canceled between
 * its steps. GetReportStream hands out prepared output only while Ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TalbeVia.Reporting.Common;
using TalbeVia.Reporting.Common.Exceptions;
using TalbeVia.Reporting.Server.Storage;
using log4net;

namespace TalbeVia.Reporting.Server
{
    using CommonTypes = TalbeVia.Common.Interfaces.CommonTypes;

    class ReportProxy : IReport
    {
        #region Fields

        /// <summary>
        /// Null on instances from the prepared-stream constructor; those start Ready, so Prepare
        /// throws before it would read this.
        /// </summary>
        private readonly IEnumerable<ReportParameter> _parameters;

        /// <summary>
        /// Serialises State transitions between the thread running Prepare and callers of Cancel.
        /// </summary>
        private readonly object _stateLock = new object();

        /// <summary>
        /// A null value makes SetReportConnection keep the template's own connections.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// Passed unchanged to the connection strategy; the public constructor passes null.
        /// </summary>
        private readonly int? _sqlConnectionTimeoutInSeconds;

        private readonly IFastReportConnectionStringStrategy _fastReportConnectionStringStrategy;

        private const int ReadyValue = 1;

        #endregion

        /// <summary>
        /// Gives the report a new random Id and a fresh MssqlStorage with no timeout.
        /// </summary>
        public ReportProxy(Stream maket, IEnumerable<ReportParameter> parameters, long userId)
            : this(Guid.NewGuid(), maket, parameters, userId, new Storage.MsSql.MssqlStorage(), null)
        {
        }

        /// <summary>
        /// The template is loaded before the parameters are stored, so an unreadable template
        /// throws out of the constructor and no instance exists.
        /// </summary>
        internal ReportProxy(Guid reportId, Stream maket, IEnumerable<ReportParameter> parameters, long userId, IDbStorage storage, int? sqlConnectionTimeoutInSeconds)
        {
            log.Debug("Report ctor вход");

            if (maket == null) throw new ArgumentNullException("maket");
            if (parameters == null) throw new ArgumentNullException("parameters");

            _connectionString = storage.ConnectionString;
            _sqlConnectionTimeoutInSeconds = sqlConnectionTimeoutInSeconds;
            _fastReportConnectionStringStrategy = storage.FastReportConnectionStringStrategy;

            InitReport(maket);

            _parameters = parameters;
            State = CommonTypes.Reports.ReportState.NotReady;
            Id = reportId;
            UserId = userId;

            log.Debug("Report ctor выход");
        }

        /// <summary>
        /// Rebuilds a report from output that FastReport already prepared (as written by
        /// GetReportStream). No connection or parameters are set, and the state is Ready at once,
        /// so the instance can be served but never prepared again.
        /// </summary>
        internal ReportProxy(Guid id, long userId, Stream report)
        {
            log.Debug("ReportProxy ctor для десериализации. вход");
            
            Id = id;
            UserId = userId;

            FastReport.Utils.Config.WebMode = true;
            Report = new FastReport.Report();
            Report.LoadPrepared(report);

            State = CommonTypes.Reports.ReportState.Ready;

            log.Debug("ReportProxy ctor для десериализации. выход");
        }

        #region IReport

        public Guid Id { get; private set; }

        public long UserId { get; private set; }

        private bool IsReady { get { return State == CommonTypes.Reports.ReportState.Ready; } }

        private bool IsCanceled { get { return State == CommonTypes.Reports.ReportState.Canceled; } }

        private bool IsError { get { return State == CommonTypes.Reports.ReportState.Error; } }

        public CommonTypes.Reports.ReportState State { get; private set; }

        public FastReport.Report Report { get; set; }

        /// <summary>
        /// Preparation failures are not thrown: callers inspect State afterwards (Error, Canceled
        /// or Ready). Only a second call on a Ready report throws.
        /// </summary>
        public void Prepare()
        {
            log.Debug("Prepare вход");

            if (IsReady)
            {
                log.WarnFormat("Prepare. Отчет {0} уже был подготовлен.", Id);
                throw new ReportingReportIsReadyException(log, "Попытка повторно подготовить отчет {0}.", Id);
            }
            // Checking Canceled and entering Preparing under one lock means Cancel either runs
            // first (Prepare returns) or sees Preparing and aborts FastReport.
            lock (_stateLock)
            {
                if (IsCanceled)
                {
                    log.Debug("Отчет ранее был отменен. Выходим.");
                    return;
                }
                State = CommonTypes.Reports.ReportState.Preparing;
            }

            try
            {
                SetReportConnection();
                SetParameters();
            }
            catch (Exception exc)
            {
                log.Warn("Произошла ошибка инициализации параметров отчета.", exc);
                // The error is recorded in State rather than rethrown; ReportsProcessor maps Error
                // to CompletedWithError.
                lock (_stateLock) State = CommonTypes.Reports.ReportState.Error;
                return;

            }
            
            // Skips the expensive FastReport run if Cancel arrived while connection and parameters
            // were being set.
            if (IsCanceled)
            {
                log.Debug("Отчет ранее был отменен. Выходим.");
                return;
            }

            try
            {
                Report.Prepare();
            }
            catch (Exception exc)
            {
                log.Warn("Произошла ошибка во время подготовки отчета.", exc);
                lock (_stateLock) State = CommonTypes.Reports.ReportState.Error;
                return;
            }

            lock (_stateLock)
            {
                // Report.Aborted is tested too, so a run stopped by Abort without an exception
                // never becomes Ready.
                if (IsCanceled || Report.Aborted)
                {
                    log.Debug("Отчет был отменен. Выходим.");
                    return;
                }
                State = CommonTypes.Reports.ReportState.Ready;
            }

            log.Debug("Prepare выход");
        }

        /// <summary>
        /// Error is kept; every other state, Ready included, becomes Canceled. FastReport is
        /// aborted only when the state read before the lock was Preparing.
        /// </summary>
        public void Cancel()
        {
            log.Debug("Cancel вход.");

            var oldState = State;
            lock (_stateLock)
            {
                if (State != CommonTypes.Reports.ReportState.Error) State = CommonTypes.Reports.ReportState.Canceled;
            }

            if (oldState == CommonTypes.Reports.ReportState.Preparing)
                Report.Abort();

            log.Debug("Cancel выход.");
        }

        /// <summary>
        /// Each call returns a new MemoryStream rewound to position 0; the caller owns and disposes
        /// it.
        /// </summary>
        public Stream GetReportStream()
        {
            log.Debug("GetReportStream вход");

            if (!IsReady)
            {
                log.WarnFormat("GetReportStream. Отчет {0} еще не готов. Выход.", Id);
                throw new ReportingReportNotReadyException(log, "Отчет {0} еще не готов.", Id);
            }

            var resultStream = new MemoryStream();
            Report.SavePrepared(resultStream);
            resultStream.Position = 0;

            log.Debug("GetReportStream выход");
            return resultStream;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            log.Debug("Dispose вход");

            if (null != Report)
                Report.Dispose();

            log.Debug("Dispose выход");
        }

        #endregion

        #region Private

        #region Helper Methods

        /// <summary>
        /// Nothing to rewrite when the template declares no connections or no connection string was
        /// supplied.
        /// </summary>
        private void SetReportConnection()
        {
            if (Report.Dictionary.Connections.Count == 0 || _connectionString == null) return;
            log.Debug("SetReportConnection вход");

            _fastReportConnectionStringStrategy.Apply(Report, _connectionString, _sqlConnectionTimeoutInSeconds);

            log.Debug("SetReportConnection выход");
        }

        private void SetParameters()
        {
            log.Debug("SetParameters вход");

            ParametersParser.ParseAndSet(Report, _parameters);

            log.Debug("SetParameters выход");
        }

        /// <summary>
        /// Replaces Report with a new instance loaded from the template stream.
        /// </summary>
        private void InitReport(Stream maket)
        {
            log.Debug("InitReport вход");

            FastReport.Utils.Config.WebMode = true;
            Report = new FastReport.Report();
            Report.Load(maket);

            log.Debug("InitReport выход");
        }
       
        #endregion

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
