using System;
using System.Xml.Serialization;

namespace Witness.Plugin.ICD002Interface.ICD002
{
    /// <summary>
    /// Reports that an acknowledgment has been received.
    /// </summary>
    [XmlRoot(Namespace = "ICDNAV002-AcknowledgmentReport")]
    public class AcknowledgmentReport
    {
        #region Properties
        /// <summary>
        /// Time the acknowledgment was received.
        /// </summary>
        [XmlAttribute]
        public DateTime Reported { get; set; }

        /// <summary>
        /// Id of the alarm associated with the acknowledgment.
        /// </summary>
        [XmlAttribute]
        public long Id { get; set; }
        #endregion
    }
}
