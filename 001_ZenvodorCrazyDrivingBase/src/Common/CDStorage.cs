using System;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Logging;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// Reads and writes one object as encrypted XML in the app's files, as UserStats does. A missing
	/// or unreadable file gives a new object; a failed write is only logged.
	/// </summary>
	internal static class CDStorage
	{
		public static T Load<T>(string folder, string name) where T : class, new()
		{
			try
			{
				if (StorageEngine.FileExists(folder, name))
				{
					var data = EncryptionHelper.DecryptFromBytes_Aes(StorageEngine.ReadFile(folder, name));
					return ObjectSerializer<T>.XmlDeserialize(data) ?? new T();
				}
			}
			catch (Exception e)
			{
				LogHelper.LogException(e);
			}

			return new T();
		}

		public static void Save<T>(string folder, string name, T item)
		{
			try
			{
				var bytes = EncryptionHelper.EncryptToBytes_Aes(ObjectSerializer<T>.XmlSerialize(item));
				StorageEngine.WriteFile(folder, name, bytes);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e);
			}
		}
	}
}
