namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A <see cref="Response"/> that also carries bytes, e.g. the content of a file read.
    /// </summary>
    public class Response_Data : Response
    {
        /// <summary>
        /// Null unless the backend filled it in.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
