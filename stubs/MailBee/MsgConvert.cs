// Stand-in for MailBee's Outlook converter: Outlook .msg to .eml is handed on to MsgKit.
using System.IO;
using System.Linq;

namespace MailBee.Outlook
{
    public class MsgConvert
    {
        private static readonly byte[] OutlookSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>Stored only: MsgKit writes the message's standard parts alone either way.</summary>
        public bool TrimMessage { get; set; }

        /// <summary>
        /// Writes the message in msgSource as MIME (.eml) to emlTarget: an Outlook .msg is converted,
        /// a message that is MIME already (the callers also pass attached e-mail messages) is copied.
        /// </summary>
        public void ConvertToEml(Stream msgSource, Stream emlTarget)
        {
            MemoryStream source = new MemoryStream();
            msgSource.CopyTo(source);
            byte[] data = source.ToArray();
            if (data.Take(8).SequenceEqual(OutlookSignature))
            {
                MsgKit.Converter.ConvertMsgToEml(new MemoryStream(data), emlTarget);
            }
            else
            {
                emlTarget.Write(data, 0, data.Length);
            }
        }
    }
}
