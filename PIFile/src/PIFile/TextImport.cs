/*
 * Reads a file in the layout TextExport writes and appends its categories and items to a tree. It
 * trims each text to the DataItem character limits, replaces out-of-range icon and type indexes
 * with 0, and encrypts every field through the DataStore. Nodes are added as they are read, so a
 * failure partway leaves the earlier ones in the tree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Collections;

using Infragistics.Win;
using Infragistics.Win.UltraWinTree;

using System.Xml;

namespace PIFile
{
	/// <summary>
	/// Summary description for TextImport.
	/// </summary>
	internal class TextImport
	{
		/// <summary>
		/// Thrown only when the root element lacks its Version attribute.
		/// </summary>
		public class InvalidFormatException : System.Exception
		{
			public InvalidFormatException()
				: base()
			{
			}
		}
		private int iMaxIcon;
		private int iMaxType;
		
		public TextImport(int iMaxIconIndex)
		{
			iMaxIcon = iMaxIconIndex;
			// Valid types run from 0 up to NumTypes - 1.
			iMaxType = DataStore.NumTypes - 1;
		}

		/// <summary>
		/// Appends the categories and items of an exported XML file to Nodes, re-encrypting every
		/// field with Store. Returns false after a message for malformed XML, a missing Version, a
		/// missing attribute or element, or a Version, Icon or Type that isn't a number in range.
		/// </summary>
		public bool ImportData(string Filename, DataStore Store, TreeNodesCollection Nodes)
		{
			XmlTextReader xRead = new XmlTextReader(Filename);
			// DTDs are refused and no resolver is set, so the file can't pull in external content.
			xRead.DtdProcessing = DtdProcessing.Prohibit;
			xRead.XmlResolver = null;
			XmlDocument xDoc = new XmlDocument();
			xDoc.XmlResolver = null;

			try 
			{
				// Drops whitespace-only nodes from the indented export. This matters because the
				// item loop treats every child of a Category as an Item, and a whitespace node has
				// no attributes and would end the import as a bad format.
				xDoc.PreserveWhitespace = false;
				xDoc.Load(xRead);

				// A root with any other name imports nothing, and the method still returns true.
				if (String.Compare(xDoc.DocumentElement.Name, "PIFileItems") == 0) 
				{
					if (xDoc.DocumentElement.Attributes["Version"] == null)
						throw(new InvalidFormatException());

					// A non-numeric or overflowing Version throws and is reported as a bad format.
					int VerNum = Convert.ToInt32(xDoc.DocumentElement.Attributes["Version"].Value);

					string sTmp = null;
					// Matches Category elements at any depth, not just under the root.
					XmlNodeList Cat = xDoc.GetElementsByTagName("Category");
					UltraTreeNode t = null;
					UltraTreeNode s = null;
					DataItem d = null;
					int icoidx = 0;
					IEnumerator p = null;
					
					foreach (XmlNode n in Cat) 
					{
						sTmp = n.Attributes["Name"].Value;
						// Keeps the first DescCharLen characters, so a name one character longer
						// loses its last character.
						if (sTmp.Length > DataItem.DescCharLen)
							sTmp = sTmp.Substring(0, DataItem.DescCharLen);

						t = new UltraTreeNode(String.Empty, sTmp);
						
						icoidx = Convert.ToInt32(n.Attributes["Icon"].Value);
						// A numeric but out-of-range icon falls back to 0, while a non-numeric one
						// rejects the file.
						if (icoidx < 0 || icoidx > iMaxIcon)
							icoidx = 0;
						
						t.Override.NodeAppearance.Image = icoidx;
						t.Override.LabelEdit = DefaultableBoolean.False;
						t.Override.AllowCut = DefaultableBoolean.True;
						t.Override.AllowCopy = DefaultableBoolean.False;
						t.Override.AllowPaste = DefaultableBoolean.False;
					
						Nodes.Add(t);

						p = n.GetEnumerator();
						while (p.MoveNext()) 
						{
							XmlNode an = (XmlNode)p.Current;

							d = new DataItem();

							// Convert.ToInt16 throws OverflowException outside -32768 to 32767,
							// which is caught below as a bad format.
							d.InfoIcon = Convert.ToInt16(an.Attributes["Icon"].Value);
							if (d.InfoIcon < 0 || d.InfoIcon > iMaxIcon)
								d.InfoIcon = 0;

							d.Type = Convert.ToInt16(an.Attributes["Type"].Value);
							if (d.Type < 0 || d.Type > iMaxType)
								d.Type = 0;
			
							// A missing child element makes the indexer return null, so reading
							// InnerText throws NullReferenceException, which is reported as a bad
							// format.
							sTmp = an["Description"].InnerText;
							if (sTmp.Length > DataItem.DescCharLen)
								sTmp = sTmp.Substring(0, DataItem.DescCharLen);

							s = t.Nodes.Add(String.Empty, sTmp);

							// Each field is trimmed by a character limit and then encrypted with a
							// separate length argument: DescLen, InfoLen or NoteLen.
							d.Description = Store.EncryptString(sTmp, DataItem.DescLen);
							
							sTmp = an["Info1"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info1 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info2"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info2 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info3"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info3 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info4"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info4 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info5"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info5 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info6"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info6 = Store.EncryptString(sTmp, DataItem.InfoLen);
							
							sTmp = an["Info7"].InnerText;
							if (sTmp.Length > DataItem.InfoCharLen)
								sTmp = sTmp.Substring(0, DataItem.InfoCharLen);
							d.Info7 = Store.EncryptString(sTmp, DataItem.InfoLen);

							sTmp = an["Note"].InnerText;
							if (sTmp.Length > DataItem.NoteCharLen)
								sTmp = sTmp.Substring(0, DataItem.NoteCharLen);
							d.InfoNote = Store.EncryptString(sTmp, DataItem.NoteLen);

							s.Override.NodeAppearance.Image = d.InfoIcon;
							s.Override.LabelEdit = DefaultableBoolean.False;
							s.Override.AllowCut = DefaultableBoolean.True;
							s.Override.AllowCopy = DefaultableBoolean.False;
							s.Override.AllowPaste = DefaultableBoolean.False;
					
							s.Tag = d;

						}
					}
				}
			}
			catch (XmlException ex)
			{
				MessageBox.Show(ex.Message, Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			catch (TextImport.InvalidFormatException)
			{
				AppRes Lc = new AppRes();

				MessageBox.Show(Lc.GetString("BadXmlFormat"), Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			catch (Exception ex) when (ex is NullReferenceException || ex is FormatException || ex is OverflowException)
			{
				AppRes Lc = new AppRes();

				MessageBox.Show(Lc.GetString("BadXmlFormat"), Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			finally 
			{
				xRead.Close();
			}
			return true;
		}
	}
}
