/*
 * The Windows Simple MAPI call of the program: MAPISendMail from MAPI32.DLL with the dialog
 * flag, which opens the default mail client's compose window filled with the recipients,
 * subject, body and attachments gathered here. The user edits and sends the message there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evderen.PExplorer.UI.Util
{
	public class MAPI
	{
		private const int MAPI_LOGON_UI = 0x00000001;
		private const int MAPI_DIALOG = 0x00000008;
		private const int MAPI_TO = 1;

		private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
		private readonly List<string> attachments = new List<string>();

		public void AddRecipientTo(string address)
		{
			recipients.Add(new MapiRecipDesc { recipClass = MAPI_TO, name = address });
		}

		public void AddAttachment(string path)
		{
			attachments.Add(path);
		}

		/// <summary>
		/// Blocks until the compose window is closed and returns the MAPI result code (0 sent,
		/// 1 cancelled by the user).
		/// </summary>
		public int SendMailPopup(string subject, string body)
		{
			MapiMessage message = new MapiMessage { subject = subject, noteText = body };
			message.recips = ToArray(recipients, out message.recipCount);
			List<MapiFileDesc> files = new List<MapiFileDesc>();
			foreach (string path in attachments)
			{
				files.Add(new MapiFileDesc { position = -1, path = path, name = System.IO.Path.GetFileName(path) });
			}
			message.files = ToArray(files, out message.fileCount);
			try
			{
				return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
			}
			finally
			{
				Free<MapiRecipDesc>(message.recips, message.recipCount);
				Free<MapiFileDesc>(message.files, message.fileCount);
			}
		}

		/// <summary>
		/// Copies the structures into one unmanaged array, as MAPISendMail takes them.
		/// </summary>
		private static IntPtr ToArray<T>(List<T> items, out int count)
		{
			count = items.Count;
			if (count == 0)
			{
				return IntPtr.Zero;
			}
			int size = Marshal.SizeOf(typeof(T));
			IntPtr array = Marshal.AllocHGlobal(size * count);
			for (int i = 0; i < count; i++)
			{
				Marshal.StructureToPtr(items[i], array + i * size, false);
			}
			return array;
		}

		private static void Free<T>(IntPtr array, int count)
		{
			if (array == IntPtr.Zero)
			{
				return;
			}
			int size = Marshal.SizeOf(typeof(T));
			for (int i = 0; i < count; i++)
			{
				Marshal.DestroyStructure(array + i * size, typeof(T));
			}
			Marshal.FreeHGlobal(array);
		}

		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiMessage
		{
			public int reserved;
			public string subject;
			public string noteText;
			public string messageType;
			public string dateReceived;
			public string conversationID;
			public int flags;
			public IntPtr originator;
			public int recipCount;
			public IntPtr recips;
			public int fileCount;
			public IntPtr files;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiRecipDesc
		{
			public int reserved;
			public int recipClass;
			public string name;
			public string address;
			public int eIDSize;
			public IntPtr entryID;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiFileDesc
		{
			public int reserved;
			public int flags;
			public int position;
			public string path;
			public string name;
			public IntPtr type;
		}
	}
}
