/*
 * A numbered text message that InfoMessagesStorage saves and loads as XML.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class InfoMessage
    {
        public int MessageNum { get; set; }
        public string MessageText { get; set; }
    }
}
