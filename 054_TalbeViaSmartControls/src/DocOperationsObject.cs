/*
 * Describes one operation type of a document, with how many participants were assigned to it and
 * how many have reported, and derives a completion percentage from those two counts.
 */
namespace TalbeVia.SmartControls
{
    using System;

    /// <summary>
    /// Список операций документа
    /// </summary>
    public class DocOperationsObject
    {
        #region Default constructor

        public DocOperationsObject(Guid id, Guid idObject, string operationsName, int executers, int reporters)
        {
            Id = id;
            IdObject = idObject;
            OperationsName = operationsName;
            Executers = executers;
            Reporters = reporters;
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }

        public Guid IdObject { get; set; }

        public string OperationsName { get; set; }

        public int Executers { get; set; }

        public int Reporters { get; set; }

        /// <summary>
        /// Computed in double arithmetic, so Reporters 2 of Executers 3 gives 66.67. With Executers
        /// at 0 the result is Infinity, or NaN when Reporters is also 0, rather than an exception.
        /// </summary>
        public double PercentComplete
        {
            get { return 100 * (double)Reporters / Executers; }
        }

        #endregion
    }
}
