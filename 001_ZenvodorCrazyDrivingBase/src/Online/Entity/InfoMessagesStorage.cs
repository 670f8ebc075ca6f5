/*
 * Stores a single InfoMessage as XML in one fixed storage file. Storing replaces the previous
 * message, and reading returns the last one stored. Both methods catch every exception: a failed
 * read gives null, and a failed write reports nothing to the caller.
 */
using System;

using Zenvodor.Common.Common;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class InfoMessagesStorage
    {
        private const string PREF_FOLDER = "messages";
        private const string PREF_NAME = "infmsgs";

        public static InfoMessage GetLastMessage()
        {
            InfoMessage lastMessage = null;
            try
            {
					// If the file is missing, null is returned without a read attempt.
					if (!StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
					{
						return lastMessage;
					}

					var prefs = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    lastMessage = ObjectSerializer<InfoMessage>.XmlDeserialize(prefs);
            }
            catch (Exception e) { }

            return lastMessage;
        }

        public static void StoreMessage(InfoMessage message)
        {
            try
            {
                // Serialising and writing happen inside the same try, so an error in either leaves
                // the old file as it was or partly written, with no signal.
                var prefs = ObjectSerializer<InfoMessage>.XmlSerialize(message);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, prefs);
            }
            catch (Exception e) { }
        }
    }
}
