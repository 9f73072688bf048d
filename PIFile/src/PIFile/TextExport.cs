/*
 * Writes the two-level tree of categories and items to an XML file in the layout TextImport reads
 * back, decrypting every item field through the DataStore. The encoding comes from the XmlEncoding
 * table by the configured index. Each failure is shown in a message box and reported as false.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Infragistics.Win.UltraWinTree;

namespace PIFile
{
	/// <summary>
	/// Summary description for TextExport.
	/// </summary>
	internal class TextExport
	{
		/// <summary>
		/// Written as the root Version attribute; TextImport requires that attribute and that it
		/// parses as an integer.
		/// </summary>
		public static int CurrentVersion = 350;

		public TextExport()
		{
		}

		public bool ToXml(Configs Conf, string Filename, TreeNodesCollection Nodes, DataStore Store)
		{
			Encoding xEnc = null;
			NotSupportedException nse = null;
			
			try 
			{
				// Index 0 passes a null encoding, which leaves the choice to XmlTextWriter.
				if (Conf.XmlEncoding == 0)
					xEnc = null;
				else
					xEnc = Encoding.GetEncoding(XmlEncoding.Types[Conf.XmlEncoding]);
			} 
			catch (NotSupportedException ex) 
			{
				nse = ex;
				MessageBox.Show(nse.Message, Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			catch (ArgumentException ex) 
			{
				// A name the platform doesn't know is reported the same way.
				MessageBox.Show(ex.Message, Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			
			XmlTextWriter xWrite = null;

			try 
			{
				// A file that can't be created is reported below, like a failed write.
				xWrite = new XmlTextWriter(Filename, xEnc);
				xWrite.Formatting = Formatting.Indented;
			
				xWrite.WriteStartDocument();
			
				xWrite.WriteStartElement("PIFileItems");

				xWrite.WriteAttributeString("Version", CurrentVersion.ToString());

				// Only top-level nodes and their direct children are written, and each child's Tag
				// must be a DataItem.
				foreach (UltraTreeNode n in Nodes) 
				{
					xWrite.WriteStartElement("Category");
					xWrite.WriteAttributeString("Name", n.Text);
					// Icon attributes hold the image index as text, which TextImport parses back
					// as an integer.
					xWrite.WriteAttributeString("Icon", Convert.ToString(n.Override.NodeAppearance.Image));

					DataItem d = null;
					foreach (UltraTreeNode s in n.Nodes) 
					{
						d = (DataItem)s.Tag;

						xWrite.WriteStartElement("Item");
						xWrite.WriteAttributeString("Icon", Convert.ToString(d.InfoIcon));
						xWrite.WriteAttributeString("Type", Convert.ToString(d.Type));

						xWrite.WriteElementString("Description", Store.DecryptString(d.Description, DataItem.DescLen));
						xWrite.WriteElementString("Info1", Store.DecryptString(d.Info1, DataItem.InfoLen));
						xWrite.WriteElementString("Info2", Store.DecryptString(d.Info2, DataItem.InfoLen));
						xWrite.WriteElementString("Info3", Store.DecryptString(d.Info3, DataItem.InfoLen));
						xWrite.WriteElementString("Info4", Store.DecryptString(d.Info4, DataItem.InfoLen));
						xWrite.WriteElementString("Info5", Store.DecryptString(d.Info5, DataItem.InfoLen));
						xWrite.WriteElementString("Info6", Store.DecryptString(d.Info6, DataItem.InfoLen));
						xWrite.WriteElementString("Info7", Store.DecryptString(d.Info7, DataItem.InfoLen));
						xWrite.WriteStartElement("Note");
						// CDATA keeps markup characters in the note literal; a note containing the
						// CDATA end sequence makes the writer throw, which the catch below
						// reports.
						xWrite.WriteCData(Store.DecryptString(d.InfoNote, DataItem.NoteLen));
						xWrite.WriteEndElement();
						
						xWrite.WriteEndElement();
					}

					xWrite.WriteEndElement();
				}

				xWrite.WriteEndElement();
				xWrite.WriteEndDocument();
			} 
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.SafeTopLevelCaptionFormat,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			finally
			{
				// Runs after a failure too, so a partly written file can stay on disk.
				if (xWrite != null) 
				{
					xWrite.Flush();
					xWrite.Close();
				}
			}

			return true;
		}
	}
}
