/*
 * Represents one record of fields stored as raw byte arrays, plus a type, an icon number and a
 * modification time. It reads and writes the record in a length-prefixed binary layout. The
 * reading constructor and Store walk the fields in the same order, so a change to one must be
 * mirrored in the other or files will misalign. Clone and Clear manage copies of the byte buffers,
 * and Clear zeroes each buffer before dropping it.
 */
#region Using directives

using System;
using System.IO;

#endregion

namespace PIFile
{
	internal class DataItem
	{
		public static int DescLen = 256;

		public static int InfoLen = 128;

		public static int NoteLen = 1024;

		/// <summary>
		/// Each byte limit above is exactly twice the matching character limit: 256 and 128, 128
		/// and 64, 1024 and 512.
		/// </summary>
		public static int DescCharLen = 128;

		public static int InfoCharLen = 64;

		public static int NoteCharLen = 512;

		private byte[] mDescription;

		private byte[] mInfo1;

		private byte[] mInfo2;

		private byte[] mInfo3;

		private byte[] mInfo4;

		private byte[] mInfo5;

		private byte[] mInfo6;

		private byte[] mInfo7;

		private byte[] mInfoNote;

		private short mType;

		private short mInfoIcon;

		private DateTime mModifyDate;

		/// <summary>
		/// Each record starts with an Int16 length and the description bytes, then the Int16 type
		/// and the Int16 icon. Info1 to Info7 and the note follow as the same length-plus-bytes
		/// pairs, and an Int64 file time ends the record. A five-byte description thus takes 2 + 5
		/// bytes before the type.
		/// </summary>
		public DataItem(BinaryReader Reader, int iVersion) {
			mDescription = Reader.ReadBytes(Reader.ReadInt16());
			mType = Reader.ReadInt16();
			mInfoIcon = Reader.ReadInt16();
			mInfo1 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo2 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo3 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo4 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo5 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo6 = Reader.ReadBytes(Reader.ReadInt16());
			mInfo7 = Reader.ReadBytes(Reader.ReadInt16());
			mInfoNote = Reader.ReadBytes(Reader.ReadInt16());
			// FromFileTime gives local time, which matches Store's ToFileTime, since that converts
			// local time back to a UTC file time.
			mModifyDate = DateTime.FromFileTime(Reader.ReadInt64());

		}

		/// <summary>
		/// Leaves every byte array null, so all of them must be assigned before Store or Clone,
		/// because both dereference each one.
		/// </summary>
		public DataItem()
		{
			this.mModifyDate = DateTime.Now;

		}

		public byte[] Description
		{
			get
			{
				return this.mDescription;
			}
			set
			{
				this.mDescription = value;
			}
		}

		public byte[] Info1
		{
			get
			{
				return this.mInfo1;
			}
			set
			{
				this.mInfo1 = value;
			}
		}

		public byte[] Info2
		{
			get
			{
				return this.mInfo2;
			}
			set
			{
				this.mInfo2 = value;
			}
		}

		public byte[] Info3
		{
			get
			{
				return this.mInfo3;
			}
			set
			{
				this.mInfo3 = value;
			}
		}

		public byte[] Info4
		{
			get
			{
				return this.mInfo4;
			}
			set
			{
				this.mInfo4 = value;
			}
		}

		public byte[] Info5
		{
			get
			{
				return this.mInfo5;
			}
			set
			{
				this.mInfo5 = value;
			}
		}

		public byte[] Info6
		{
			get
			{
				return this.mInfo6;
			}
			set
			{
				this.mInfo6 = value;
			}
		}

		public byte[] Info7
		{
			get
			{
				return this.mInfo7;
			}
			set
			{
				this.mInfo7 = value;
			}
		}

		public byte[] InfoNote
		{
			get
			{
				return this.mInfoNote;
			}
			set
			{
				this.mInfoNote = value;
			}
		}

		public short Type
		{
			get
			{
				return this.mType;
			}
			set
			{
				this.mType = value;
			}
		}

		public short InfoIcon
		{
			get
			{
				return this.mInfoIcon;
			}
			set
			{
				this.mInfoIcon = value;
			}
		}

		public DateTime ModifyDate
		{
			get
			{
				return this.mModifyDate;
			}
			set
			{
				this.mModifyDate = value;
			}
		}

		public void Clear()
		{
			this.mType = 0;
			this.mInfoIcon = 0;
			this.mModifyDate = DateTime.MinValue;

			// Each buffer is zeroed before its reference is dropped, so the old array no longer
			// holds the bytes if it is still referenced elsewhere.
			this.ClearField(this.mDescription);
			this.mDescription = null;
			this.ClearField(this.mInfo1);
			this.mInfo1 = null;
			this.ClearField(this.mInfo2);
			this.mInfo2 = null;
			this.ClearField(this.mInfo3);
			this.mInfo3 = null;
			this.ClearField(this.mInfo4);
			this.mInfo4 = null;
			this.ClearField(this.mInfo5);
			this.mInfo5 = null;
			this.ClearField(this.mInfo6);
			this.mInfo6 = null;
			this.ClearField(this.mInfo7);
			this.mInfo7 = null;
			this.ClearField(this.mInfoNote);
			this.mInfoNote = null;
		}

		public DataItem Clone() {
			DataItem result = new DataItem();
			result.mDescription = (byte[]) this.mDescription.Clone();
			result.mInfoIcon = this.mInfoIcon;
			result.mType = this.mType;
			result.mInfo1 = (byte[]) this.mInfo1.Clone();
			result.mInfo2 = (byte[]) this.mInfo2.Clone();
			result.mInfo3 = (byte[]) this.mInfo3.Clone();
			result.mInfo4 = (byte[]) this.mInfo4.Clone();
			result.mInfo5 = (byte[]) this.mInfo5.Clone();
			result.mInfo6 = (byte[]) this.mInfo6.Clone();
			result.mInfo7 = (byte[]) this.mInfo7.Clone();
			result.mInfoNote = (byte[]) this.mInfoNote.Clone();
			// The copy gets the current time rather than the source's ModifyDate.
			result.mModifyDate = DateTime.Now;
			return result;

		}

		public void Store(BinaryWriter Writer)
		{

			// Lengths are written as 16-bit counts to match the ReadInt16 calls in the reading
			// constructor.
			Writer.Write((short) this.mDescription.Length);
			Writer.Write(this.mDescription);
			Writer.Write(this.mType);
			Writer.Write(this.mInfoIcon);
			Writer.Write((short) this.mInfo1.Length);
			Writer.Write(this.mInfo1);
			Writer.Write((short) this.mInfo2.Length);
			Writer.Write(this.mInfo2);
			Writer.Write((short) this.mInfo3.Length);
			Writer.Write(this.mInfo3);
			Writer.Write((short) this.mInfo4.Length);
			Writer.Write(this.mInfo4);
			Writer.Write((short) this.mInfo5.Length);
			Writer.Write(this.mInfo5);
			Writer.Write((short) this.mInfo6.Length);
			Writer.Write(this.mInfo6);
			Writer.Write((short) this.mInfo7.Length);
			Writer.Write(this.mInfo7);
			Writer.Write((short) this.mInfoNote.Length);
			Writer.Write(this.mInfoNote);
			Writer.Write(this.mModifyDate.ToFileTime());

		}

		protected void ClearField(byte[] AField)
		{
			try
			{
				// AField.Length is evaluated before the call, so a null field raises
				// NullReferenceException there. Both catches make a null field a no-op.
				System.Array.Clear(AField, 0, AField.Length);
			}
			catch (ArgumentNullException)
			{
			}
			catch (NullReferenceException)
			{
			}
		}
	}
}
