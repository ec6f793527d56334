using System.Collections.Generic;

namespace ZALVETIA.GameSDK.Profiles
{
    /// <summary>
    /// Header in front of every model written by ProtoBufModelsSerializer. A compressed byte count
    /// of 0 means the model follows uncompressed; otherwise the checksum is the Adler-32 of the
    /// compressed block.
    /// </summary>
    public class ProtoBufHeader
    {
        public string version;
        public List<KeyValuePair<string, string>> metaData;
        public int compressedDataByteCount;
        public int compressedDataChecksum;

        /// <summary>
        /// Takes the version from the model's attribute; a model without one gets no version.
        /// </summary>
        public ProtoBufHeader(ProtoBufHeaderAttribute attribute)
        {
            version = attribute?.Version;
        }
    }
}
