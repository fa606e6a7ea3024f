using System;
using System.Xml.Serialization;

namespace Witness.Plugin.ICD002Interface.ICD002
{
    /// <summary>
    /// Reports that the alarm has been accepted.
    /// </summary>
    [XmlRoot(Namespace = "ICDNAV002-AlarmAcceptedReport")]
    public class AlarmAcceptedReport
    {
        #region Properties
        /// <summary>
        /// Time the alarm was accepted.
        /// </summary>
        [XmlAttribute]
        public DateTime Reported { get; set; }

        /// <summary>
        /// Id of the alarm associated with the accepted message.
        /// </summary>
        [XmlAttribute]
        public long Id { get; set; }
        #endregion
    }
}
