/*
 * Saves the values shown in an editor form's controls as XML and loads them back, walking the
 * report's model tree recursively in both directions. Serialize starts at the report root with
 * SerPage, which writes the root element and any attached files; SerControls then passes each
 * child control, by its type, to a writer that reads the live value from the matching on-screen
 * control, fetched through IEditorWindow. The file-based Deserialize first loads the model whose
 * name and appVersion match the file's root element and installs it on the mediator and the
 * window. DeserPage and DeserControls then walk the same tree in the same order, consuming only
 * elements whose local names match the expected tags. The config field supplies the namespace and
 * prefix used by every element write and by several reads, so an entry point must set it before
 * any helper runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using torbetra.Common;
using System.Data;
using torbetra.Common.Control;
using System.IO;
using System.Xml;
using torbetra.Common.View;
using System.Collections.Generic;
using torbetra.Common.ControlModel;
using DevExpress.XtraGrid.Columns;
using torbetra.Common.Serializer;
using DevExpress.XtraTreeList;
using torbetra.Common.Mediator;

namespace torbetra.Common.Mediator
{
	public class EditorViewSerializer
	{
		/// <summary>
		/// Set by Serialize(…, config) and by the file-based Deserialize from the loaded model; the
		/// stream-based Deserialize reads it as it stands, so that overload relies on an earlier
		/// call having set it.
		/// </summary>
		private EditorViewSerializerConfig config;

		/// <summary>
		/// Сериализация модели в Xml.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="report"></param>
		public void Serialize(XmlWriter writer, IEditorWindow form, Report report)
		{
			// Falls back to a default configuration when the caller gives none.
			this.Serialize(writer, form, report, new EditorViewSerializerConfig());
		}

		public void Serialize(XmlWriter writer, IEditorWindow form, Report report, EditorViewSerializerConfig config)
		{
			// Stored before the walk, because WriteStartElement and the root attributes take their
			// namespaces from it.
			this.config = config;

			// The report is itself the root Page, and its Children are the top-level controls.
			this.SerPage(writer, form, report, report.Children);
			writer.Flush();
			// The writer is closed here, so the caller cannot write anything more to it after
			// Serialize returns.
			writer.Close();
		}

		/// <summary>
		/// Загрузка Xml в модель из файла.
		/// </summary>
		/// <param name="FileName"></param>
		/// <param name="form"></param>
		/// <param name="editor"></param>
		public void Deserialize(string FileName, EditorView form, EditorMediator editor)
		{
			// The form is reinitialised once the model is located, so it stays as it was when no
			// matching model is found.
			IEditorWindow fr = (editor.View as IEditorWindow);

			// FindModel opens the file only to read the root name and appVersion; it shows a
			// message and returns null when no model file exists.
			Report report = this.FindModel(new FileInfo(FileName));
			if (report != null)
			{
				fr.ReInit();

				// The loaded model is switched to editor mode and handed to both the mediator and
				// the window before any values are read.
				report.RunMode = ViewType.Editor;
				editor.Report = report;
				fr.Report = report;
				// Reading uses the namespaces stored with the model, not the defaults from a new
				// EditorViewSerializerConfig.
				this.config = report.SerialaizerConfig;

				// The file is opened a second time; CreateXmlReader leaves this reader on the root
				// element, where DeserPage expects the report's tag.
				this.Deserialize(CreateXmlReader(FileName), form, report);
			}
		}

		private XmlReader CreateXmlReader(string fileName)
		{
			// Comments, whitespace and processing instructions are dropped, so the two Reads below
			// land on the declaration and then the root; this relies on the file starting with an
			// XML declaration.
			XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings() { IgnoreComments = true, IgnoreWhitespace = true, IgnoreProcessingInstructions = true });

			//пропускаем xml-версию 
			reader.Read();

			//пропускаем описание схемы 
			reader.Read();

			// Returned positioned on the root element, which both FindModel and DeserPage rely on.
			return reader;
		}

		/// <summary>
		/// Загрузка Xml в модель из потока.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="report"></param>
		public void Deserialize(XmlReader reader, EditorView form, Report report)
		{
			// Any exception raised while reading, such as an element out of order or a value that
			// does not parse as its type, is caught and reported with a message box; values
			// applied before the failure stay in the form.
			try
			{
				this.DeserPage(reader, form, report, report.Children);
				// Closed on both the success and the failure path.
				reader.Close();
			}
			catch (System.Exception)
			{
				reader.Close();
				MessageBox.Show("Данный документ не может быть открыт, так как модель данных не соответствует отчету", "Ошибка");
				return;
			}
		}


		/// <summary>
		/// Chooses the model file from the data file's root element name and its appVersion
		/// attribute, then loads it with FormSerializer; returns null when no model file can be
		/// found.
		/// </summary>
		private Report FindModel(FileInfo file)
		{
			XmlReader reader = CreateXmlReader(file.FullName);

			string name = reader.LocalName;
			// GetAttribute returns null when the root has no appVersion attribute.
			string version = reader.GetAttribute("appVersion");

			// Only the root element is needed here, so the reader is closed right away.
			reader.Close();

			IModelLoader loader = new FormSerializer();

			Report report;
			string FindFilePath = string.Empty;

			// The same search runs twice; FindFilePath stays empty when the match has no path.
			if (AppGlobal.Instance.Config.ListModelInfo.Find(new ModelConfig.ModelInfoSearcher(name, "", version).Condition_Save).Path != null)
			{
				FindFilePath = AppGlobal.Instance.Config.ListModelInfo.Find(new ModelConfig.ModelInfoSearcher(name, "", version).Condition_Save).Path;
			}
			// A root element named Report_1 is looked up under a fixed model name instead, with
			// the same version, and this replaces any path found above.
			if (name == "Report_1")//Для работы с старой версией МСФО
			{
				FindFilePath = AppGlobal.Instance.Config.ListModelInfo.Find(new ModelConfig.ModelInfoSearcher("Анкета МСФО", "", version).Condition_Save).Path;
			}

			// File.Exists is false for an empty path, so an unmatched model ends up here.
			if (!File.Exists(FindFilePath))
			{
				MessageBox.Show("Данный документ не может быть открыт, так как не удалось найти соответсвующую модель данных", "Ошибка");
				report = null;
			}
			else
			{
				using (XmlTextReader r = new XmlTextReader(FindFilePath))
				{
					// With no resolver, DTDs and external entities referenced by the model file
					// are not fetched.
					r.XmlResolver = null;
					report = loader.Deserialize(r);
				}
			}

			return report;
		}

		/// <summary>
		/// Both lookups delegate to the window; the optional page is passed through unchanged.
		/// </summary>
		private System.Windows.Forms.Control GetControl(IEditorWindow form, string pageName, string controlName, Page page = null)
		{
			return form.GetControl(pageName, controlName, page);
		}

		private ScrollableControl GetPage(IEditorWindow form, Page page)
		{
			return form.GetPage(page);
		}

		/// <summary>
		/// Cuts the name at its first '$'. For example, "Section$2" becomes "Section", "Section"
		/// stays as it is, and "$x" becomes an empty string. Page tags are written and matched by
		/// this base name.
		/// </summary>
		private string getCorrectName(string name)
		{
			string res = name;
			int ind = res.IndexOf('$');
			if (ind != -1)
			{
				res = res.Remove(ind);
			}
			return res;
		}

		/// <summary>
		/// All non-root elements go into the configured namespace with its prefix.
		/// </summary>
		private void WriteStartElement(XmlWriter writer, string localName)
		{
			writer.WriteStartElement(config.namespace_av_prefix, localName, config.namespace_av);
		}

		/// <summary>
		/// Writes three sibling elements: Code, Description, Active. ReadDictionaryListItem expects
		/// them in exactly this order, so both methods must change together. A null item throws
		/// when its Code is read.
		/// </summary>
		private void WriteDictionaryListItem(XmlWriter writer, DictionaryListItem item)
		{
			WriteStartElement(writer, DictionaryListItem.Code_tag);
			writer.WriteValue(item.Code);
			writer.WriteEndElement();

			WriteStartElement(writer, DictionaryListItem.Description_tag);
			writer.WriteValue(item.Description);
			writer.WriteEndElement();

			WriteStartElement(writer, DictionaryListItem.Active_tag);
			writer.WriteValue(item.Active);
			writer.WriteEndElement();
		}

		private DictionaryListItem ReadDictionaryListItem(XmlReader reader)
		{
			// Each call checks the element's name and namespace, throws XmlException on a
			// mismatch, and moves past the element; Active must be an xs:boolean such as "true" or
			// "1".
			string code = reader.ReadElementContentAsString(DictionaryListItem.Code_tag, config.namespace_av);
			string descr = reader.ReadElementContentAsString(DictionaryListItem.Description_tag, config.namespace_av);
			bool active = reader.ReadElementContentAsBoolean(DictionaryListItem.Active_tag, config.namespace_av);

			return new DictionaryListItem()
			{
				Code = code,
				Description = descr,
				Active = active
			};
		}

		#region serializing

		/// <summary>
		/// Сериализация страницы.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="controls"></param>
		private void SerPage(XmlWriter writer, IEditorWindow form, Page page, List<BaseControl> controls)
		{
			// A page that is neither mandatory nor loaded in the window is left out entirely, with
			// no element at all; DeserPage tolerates its absence by returning without reading.
			if (!page.IsMandatoryToFill && !form.IsLoadPage(page))
			{
				return;
			}
			if (page is Report)
			{//корневая страница отчета
				// The root tag is written as it is, without getCorrectName.
				writer.WriteStartElement(config.namespace_av_prefix, page.SerializingTag, config.namespace_av);
				writer.WriteAttributeString("appVersion", config.appVersion);
				// Namespace declarations are written as explicit xmlns attributes on the root.
				writer.WriteAttributeString("xmlns", "xserializer", null, config.namespace_xserializer);
				writer.WriteAttributeString("externalId", (page as Report).guid);
				writer.WriteAttributeString("xmlns", "xsi", null, config.namespace_xsi);
				writer.WriteAttributeString("xmlns", "av", null, config.namespace_av);
				writer.WriteAttributeString("xsi", "schemaLocation", null, config.namespace_schemaLocation);
				// The Files block is written only when attachments are enabled and at least one
				// exists. Each file element is named by its own Tag, with a Name attribute and
				// Data as its text; DeserFile reads only children named File.
				if ((page as Report).AttachFile && (page as Report).File.Count > 0)
				{
					WriteStartElement(writer, "Files");
					for (int i = 0; i < (page as Report).File.Count; i++)
					{
						WriteStartElement(writer, (page as Report).File[i].Tag);
						writer.WriteAttributeString("Name", (page as Report).File[i].Name);
						writer.WriteValue((page as Report).File[i].Data);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			else
			{
				// Nested pages use the base tag, with any '$' suffix removed.
				WriteStartElement(writer, getCorrectName(page.SerializingTag));
			}
			// Children are written inside the start element, and the single WriteEndElement closes
			// whichever start was written above.
			SerControls(writer, form, page, controls);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Сериализация контролов.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="controls"></param>
		private void SerControls(XmlWriter writer, IEditorWindow form, Page page, List<BaseControl> controls)
		{
			// The type checks below are independent ifs, not else-ifs, so a control matching
			// several of these types is handled by each matching branch.
			foreach (var ctrl in controls)
			{
				if (ctrl is Link)
				{//ссылки не сериализуем
					continue;
				}
				// When the window has no container for this page, none of its controls are
				// written, although the page element itself is already open.
				if (GetPage(form, page) != null)
				{
					if (ctrl is Page)
					{
						SerPage(writer, form, ctrl as Page, ctrl.Children);
					}
					if (ctrl is SimpleEdit)
					{
						SerSimpleEdit(ctrl as SimpleEdit, writer, form, page);
					}
					if (ctrl is Grid)
					{
						SerGrid(ctrl as Grid, writer, form, page);
					}
					if (ctrl is GridAddedRow)
					{
						SerGridAddedRow(ctrl as GridAddedRow, writer, form, page);
					}
					if (ctrl is GridAddedPage)
					{
						SerGridAddedPage(ctrl as GridAddedPage, writer, form);
					}
					if (ctrl is torbetra.Common.ControlModel.ComboBox)
					{
						SerComboBox(writer, form, page, ctrl);
					}
					if (ctrl is MetaGrid)
					{
						SerMetaGrid(ctrl as MetaGrid, writer, form, page);
					}
					// A visible MetaConrol adds no element of its own; its children are written
					// directly into the current page element. The children of a hidden one are
					// left out.
					if (ctrl is MetaConrol && (ctrl as MetaConrol).Visible)
					{
						SerControls(writer, form, page, (ctrl as MetaConrol).Children);
					}
				}
			}
		}
		/// <summary>
		/// Сериализация поля ввода.
		/// </summary>
		/// <param name="ctrl"></param>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		private void SerSimpleEdit(SimpleEdit ctrl, XmlWriter writer, IEditorWindow form, Page page)
		{
			// A missing control, a null value or an empty string writes nothing; the element is
			// then absent, and DeserControls skips it.
			System.Windows.Forms.Control c = GetControl(form, page.Name, ctrl.Name);
			if (c != null && (c as torbetraBaseEdit).EditValue != null && !string.IsNullOrEmpty((c as torbetraBaseEdit).EditValue.ToString()))
			{
				if (ctrl.DataType == SimpleDataType.Bool)
				{
					// An EditValue equal to the integer 1 is not written; a boxed bool never
					// equals it.
					if ((c as torbetraBaseEdit).EditValue.Equals(1))
					{
						return;
					}
					WriteStartElement(writer, ctrl.SerializingTag);

					// YesNo mode lets YesNoClass write the content; otherwise the value is written
					// as an xs:boolean.
					if (ctrl.boolSerializationType == BoolSerializationType.YesNo)
					{
						// The cast throws when EditValue is not a bool.
						YesNoClass yn = new YesNoClass(config.namespace_av, (bool)(c as torbetraBaseEdit).EditValue);
						yn.WriteXml(writer);
					}
					else
					{
						writer.WriteValue((bool)(c as torbetraBaseEdit).EditValue);
					}
				}
				else
				{
					WriteStartElement(writer, ctrl.SerializingTag);
					// WriteValue(object) formats by runtime type; for example, a DateTime becomes
					// xs:dateTime, which DeserSimpleEdit reads back.
					writer.WriteValue((c as torbetraBaseEdit).EditValue);
				}
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Сериализация вспомогательной таблицы.
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		private void SerGrid(Grid grid, XmlWriter writer, IEditorWindow form, Page page)
		{
			WriteStartElement(writer, grid.SerializingTag);
			SerGridBody(grid, writer, form, page);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Сериализация тела вспомогательной таблицы.
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		private void SerGridBody(Grid grid, XmlWriter writer, IEditorWindow form, Page page)
		{
			// The model's Rows decide which rows are written. Values come from the live grid view
			// by row index j and column name, so the i-th cell of each model row pairs with the
			// i-th model column.
			int j = 0;
			foreach (var row in grid.Rows)
			{
				WriteStartElement(writer, row.SerializingTag);
				int i = 0;
				foreach (var cell in row.Cells)
				{
					object value = null;
					// ToString on a DBNull cell gives an empty string, so the cell is left out;
					// the view is looked up again for every cell.
					object cellValue = (GetControl(form, page.Name, grid.Name) as torbetraGrid).gv.GetRowCellValue(j, grid.Columns[i++].Name);
					string cellString = cellValue.ToString();

					if (!string.IsNullOrEmpty(cellString))
					{
						WriteStartElement(writer, cell.SerializingTag);

						// A List cell holds a code; the first source item with that code is
						// written as Code, Description and Active. A code with no matching item
						// gives null.
						if (cell.Type == GridCellType.List)
						{
							if (!string.IsNullOrEmpty(cellString))
							{
								DictionaryListItemCollection items = cell.Source.Items;
								DictionaryListItem it = items.Where(item => item.Code == cellString).FirstOrDefault();
								WriteDictionaryListItem(writer, it);
							}
							writer.WriteEndElement();
						}
						else
						{
							switch (cell.Type)
							{
								case GridCellType.String:
								case GridCellType.Label:
									value = cellString;
									break;
								// Check cells are written inside the switch; YesNo mode compares
								// with "True", which is what bool.ToString produces.
								case GridCellType.Check:
									if (cell.boolSerializationType == BoolSerializationType.YesNo)
									{
										YesNoClass yn = new YesNoClass(config.namespace_av, (cellString == "True"));
										yn.WriteXml(writer);
									}
									else
									{
										bool b;
										if (bool.TryParse(cellString, out b))
										{
											writer.WriteValue(b);
										}
									}
									break;
								// The date is parsed from the cell's text under the current
								// culture, and the helper's text must later parse as xs:dateTime
								// in DeserGridBody.
								case GridCellType.Date:
									DateTime d;
									if (DateTime.TryParse(cellString, out d))
									{
										value = EditorViewSerializerHelper.DateToStr(d);
									}
									break;
								// A failed parse leaves value null, which writes an empty element;
								// for example, "abc" in an Integer cell becomes an empty element,
								// which DeserGridBody reads back as null.
								case GridCellType.Double:
									double dbl;
									if (double.TryParse(cellString, out dbl))
									{
										value = dbl;
									}
									break;
								case GridCellType.Integer:
									int i2;
									if (int.TryParse(cellString, out i2))
									{
										value = i2;
									}
									break;
							}
							if (cell.Type != GridCellType.Check)
							{
								if (value != DBNull.Value && value != null)
								{
									writer.WriteValue(value);
								}
							}
							writer.WriteEndElement();
						}
					}
				}
				// j advances for every model row, including rows with no written cells, so view
				// rows stay aligned with model rows.
				j++;
				writer.WriteEndElement();
			}
		}

		private void SerGridAddedRow(GridAddedRow grid, XmlWriter writer, IEditorWindow form, Page page)
		{
			WriteStartElement(writer, grid.SerializingTag);
			SerGridAddedRowBody(grid, writer, form, page);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Unlike SerGridBody, the row count comes from the DataTable bound to the grid control,
		/// not from the model. A row whose cells are all empty still gets an empty row element, so
		/// the row count survives a round trip.
		/// </summary>
		private void SerGridAddedRowBody(GridAddedRow grid, XmlWriter writer, IEditorWindow form, Page page)
		{
			torbetraGridAddedRow ctrl = (GetControl(form, page.Name, grid.Name) as torbetraGridAddedRow);
			// The control's DataSource must be a DataTable.
			for (int j = 0; j < (ctrl.gc.DataSource as DataTable).Rows.Count; j++)
			{
				WriteStartElement(writer, grid.SerializingRowTag);
				int i = 0;
				foreach (var cell in grid.Columns)
				{
					object value = null;
					object cellValue = ctrl.gv.GetRowCellValue(j, grid.Columns[i++].Name);
					string cellString = cellValue.ToString();

					if (!string.IsNullOrEmpty(cellString))
					{
						WriteStartElement(writer, cell.SerializingTag);

						if (cell.Type == GridCellType.List)
						{
							if (!string.IsNullOrEmpty(cellString))
							{
								DictionaryListItemCollection items = cell.Source.Items;
								DictionaryListItem it = items.Where(item => item.Code == cellString).FirstOrDefault();
								WriteDictionaryListItem(writer, it);
							}
							writer.WriteEndElement();
						}
						else
						{
							// Cell conversion follows the same rules as SerGridBody.
							switch (cell.Type)
							{
								case GridCellType.String:
								case GridCellType.Label:
									value = cellString;
									break;
								case GridCellType.Check:
									if (cell.boolSerializationType == BoolSerializationType.YesNo)
									{
										YesNoClass yn = new YesNoClass(config.namespace_av, (cellString == "True"));
										yn.WriteXml(writer);
									}
									else
									{
										bool b;
										if (bool.TryParse(cellString, out b))
										{
											writer.WriteValue(b);
										}
									}
									break;
								case GridCellType.Date:
									DateTime d;
									if (DateTime.TryParse(cellString, out d))
									{
										value = EditorViewSerializerHelper.DateToStr(d);
									}
									break;
								case GridCellType.Double:
									double dbl;
									if (double.TryParse(cellString, out dbl))
									{
										value = dbl;
									}
									break;
								case GridCellType.Integer:
									int i2;
									if (int.TryParse(cellString, out i2))
									{
										value = i2;
									}
									break;
							}
							if (cell.Type != GridCellType.Check)
							{
								if (value != DBNull.Value && value != null)
								{
									writer.WriteValue(value);
								}
							}
							writer.WriteEndElement();
						}
					}
				}
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Сериализация вспомогательной страницы.
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		private void SerGridAddedPage(GridAddedPage grid, XmlWriter writer, IEditorWindow form)
		{
			WriteStartElement(writer, grid.SerializingTag);
			// Child 0 is never written. On reading, each element is recognised by child 0's tag
			// and fills children from index 1, so these pages must share that base tag. SerPage
			// may still skip pages that are not loaded.
			for (int i = 1; i < grid.Children.Count; i++)
			{
				SerPage(writer, form, grid.Children[i] as Page, grid.Children[i].Children);
			}
			writer.WriteEndElement();
		}

		private void SerMetaGrid(MetaGrid grid, XmlWriter writer, IEditorWindow form, Page page)
		{
			// The bodies of all tables go into one element with no wrapper per table;
			// DeserMetaGrid reads them back in the same table order.
			WriteStartElement(writer, grid.SerializingTag);
			foreach (var table in grid.Tables)
			{
				if (table is Grid)
				{
					SerGridBody(table as Grid, writer, form, page);
				}
				else
					if (table is GridAddedRow)
					{
						SerGridAddedRowBody(table as GridAddedRow, writer, form, page);
					}
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Сериализация ComboBox.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="ctrl"></param>
		private void SerComboBox(XmlWriter writer, IEditorWindow form, Page page, BaseControl ctrl)
		{
			System.Windows.Forms.Control c = GetControl(form, page.Name, ctrl.Name);
			// DBNull is excluded here as well as null, and in that case no element is written.
			if (c != null && (c as torbetraBaseEdit).EditValue != null && (c as torbetraBaseEdit).EditValue != DBNull.Value)
			{
				WriteStartElement(writer, ctrl.SerializingTag);
				// The edit value is expected to hold a DictionaryListItem, whose three fields form
				// the element's content.
				DictionaryListItem it = (c as torbetraBaseEdit).EditValue as DictionaryListItem;
				WriteDictionaryListItem(writer, it);
				writer.WriteEndElement();
			}
		}
		#endregion

		#region deserializing

		/// <summary>
		/// Десериализация страницы.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="controls"></param>
		private void DeserPage(XmlReader reader, IEditorWindow form, Page page, List<BaseControl> controls)
		{
			//проверка корректности чтения
			bool isEmpty = reader.IsEmptyElement;

			// IsEmptyElement is captured before ReadStartElement, which moves the reader past the
			// element.
			string pageName = getCorrectName(page.SerializingTag);

			// A mismatch returns without consuming anything, so the reader stays put for the next
			// control; this is how a page skipped by SerPage is tolerated.
			if (reader.LocalName != pageName)
				return;

			if (!form.IsLoadPage(page))
			{
				// The page is loaded into the window before its controls are filled, so the later
				// control lookups can find them.
				form.LoadPage(page);
			}

			// Throws when the namespace differs from the configured one.
			reader.ReadStartElement(pageName, config.namespace_av);
			if (isEmpty)
			{
				return;
			}
			// DeserFile runs whenever attachments are enabled, even when no Files block is
			// present.
			if (page is Report && (page as Report).AttachFile)
			{
				this.DeserFile(reader, page);
			}
			this.DeserControls(reader, form, page, controls);
			// Needs every child element consumed; any unrecognised element left here throws, and
			// Deserialize catches it.
			reader.ReadEndElement();
		}

		private void DeserFile(XmlReader reader, Page page)
		{
			// Always replaces the report's file list; it is empty when no Files block is present.
			List<FileList> files = new List<FileList>();
			bool isEmpty = reader.IsEmptyElement;
			if (reader.LocalName == "Files")
			{
				reader.ReadStartElement();
				while (reader.LocalName == "File")
				{
					// Takes the first attribute whatever its name, which the writer makes the Name
					// attribute.
					string name = reader.GetAttribute(0).ToString();
					reader.ReadStartElement();
					isEmpty = reader.IsEmptyElement;

					if (!isEmpty)
					{
						// The third argument is evaluated after the content is read, when the
						// reader sits on the closing tag, so it is the file element's own name.
						files.Add(new FileList(name, reader.ReadContentAsString(), reader.LocalName));
					}
					reader.ReadEndElement();
				}
				reader.ReadEndElement();
			}
			(page as Report).File = files;
		}

		/// <summary>
		/// Десериализация контролов.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="controls"></param>
		private void DeserControls(XmlReader reader, IEditorWindow form, Page page, List<BaseControl> controls)
		{
			// Follows the same model order as SerControls. A control whose tag does not match the
			// current element is skipped, so the file may leave elements out but may not reorder
			// them: an element out of order stays unread until its page's ReadEndElement throws.
			foreach (var ctrl in controls)
			{
				if (ctrl is Link)//не обрабатываем ссылки
					continue;

				// Page and MetaConrol skip the tag check here; DeserPage checks its own tag, and a
				// MetaConrol's children are matched one by one.
				if (ctrl is Page)
				{
					DeserPage(reader, form, ctrl as Page, ctrl.Children);
				}
				else if (ctrl is MetaConrol)
				{
					this.DeserControls(reader, form, page, (ctrl as MetaConrol).Children);
				}
				else if (reader.LocalName != ctrl.SerializingTag)
				{
					continue;
				}

				#region обработка тегов
				if (ctrl is SimpleEdit)
				{
					DeserSimpleEdit(reader, form, page, ctrl);
				}
				// DeserGrid, DeserGridAddedRow and DeserMetaGrid check the element against
				// ctrl.Name, after the check above on SerializingTag, so those controls load only
				// when their name equals their tag.
				if (ctrl is Grid)
				{
					DeserGrid(reader, form, page, ctrl);
				}
				if (ctrl is GridAddedRow)
				{
					DeserGridAddedRow(reader, form, page, ctrl);
				}
				if (ctrl is GridAddedPage)
				{
					DeserGridAddedPage(reader, form, page, ctrl);
				}
				if (ctrl is torbetra.Common.ControlModel.ComboBox)
				{
					DeserComboBox(reader, form, page, ctrl);
				}
				if (ctrl is MetaGrid)
				{
					DeserMetaGrid(reader, form, page, ctrl);
				}
				#endregion
			}
		}
		#region контролы
		/// <summary>
		/// Десериализация ComboBox.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="ctrl"></param>
		private void DeserComboBox(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			// SerComboBox writes an element only when a value is set, so an empty element here
			// clears the box.
			bool isEmpty = reader.IsEmptyElement;
			if (reader.LocalName != ctrl.SerializingTag)
				return;
			reader.ReadStartElement();
			torbetraComboBoxEdit ctrlAPTM = GetControl(form, page.Name, ctrl.Name) as torbetraComboBoxEdit;
			if (isEmpty)
			{
				ctrlAPTM.EditValue = null;
				return;
			}
			DictionaryListItem it = ReadDictionaryListItem(reader);
			// The box gets a new torbetraComboBoxItem built from Code and Description; Active is
			// read but not kept.
			ctrlAPTM.EditValue = new torbetraComboBoxItem()
			{
				ID = it.Code,
				Name = it.Description
			};
			reader.ReadEndElement();
		}
		/// <summary>
		/// Десериализация вспомогательной страницы.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="ctrl"></param>
		private void DeserGridAddedPage(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			bool isEmpty = reader.IsEmptyElement;
			if (reader.LocalName != ctrl.SerializingTag)
				return;

			reader.ReadStartElement();
			if (isEmpty)
			{
				return;
			}
			GridAddedPage grid = ctrl as GridAddedPage;

			torbetraGridAddedPage ctrlAPTM = GetControl(form, page.Name, ctrl.Name, page) as torbetraGridAddedPage;
			// Starts at 1 to match SerGridAddedPage, which never writes child 0.
			int i = 1;
			DataTable dt = ctrlAPTM.gc.DataSource as DataTable;

			// Each consecutive element with child 0's tag fills the next child page. For example,
			// a table with 2 rows fills child 1 in place, then calls NewPage before children 2 and
			// 3 because 2 - 1 < 2.
			while (reader.IsStartElement() && reader.LocalName == grid.Children[0].SerializingTag)
			{
				// Set to the parent's tree item before each possible NewPage call.
				ctrlAPTM.tlParent = grid.Parent.tlItem;
				if (dt.Rows.Count - 1 < i)
				{
					ctrlAPTM.NewPage();
				}

				DeserPage(reader, form, (grid.Children[i] as Page), grid.Children[i].Children);
				i++;
			}
			// Pages beyond those read are removed one pass at a time: each pass deletes a table
			// row, the panel if one exists, the tree node and the child. The loop ends once the
			// table holds fewer than i rows.
			while (i <= dt.Rows.Count)
			{
				dt.Rows.Remove(dt.Rows[i - 1]);
				if (form.PagePanels.PanelExists(grid.Children[i].Name))
					form.PagePanels.RemovePanel((grid.Children[i].tlItem.Tag as BaseControl).Name);
				grid.Children[i].tlItem.TreeList.DeleteNode(grid.Children[i].tlItem);
				grid.Children[i].Remove();
			}

			reader.ReadEndElement();
		}
		/// <summary>
		/// Десериализация таблицы с динамическими строками.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="ctrl"></param>
		private void DeserGridAddedRow(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			bool isEmpty = reader.IsEmptyElement;
			// Compared with Name rather than SerializingTag.
			if (reader.LocalName != ctrl.Name)
				return;

			reader.ReadStartElement();
			if (isEmpty)
			{
				return;
			}

			DeserGridAddedRowBody(reader, form, page, ctrl);
			reader.ReadEndElement();
		}

		private void DeserGridAddedRowBody(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			GridAddedRow grid = ctrl as GridAddedRow;
			torbetraGridAddedRow ctrlAPTM = GetControl(form, page.Name, ctrl.Name) as torbetraGridAddedRow;

			int i = -1;
			DataTable dt = ctrlAPTM.gc.DataSource as DataTable;
			// Existing rows are dropped, and the table is rebuilt from the file, one row per row
			// element even when the element is empty.
			dt.Rows.Clear();
			while (reader.IsStartElement() && reader.LocalName == grid.SerializingRowTag)
			{
				i++;
				DataRow row = dt.NewRow();
				dt.Rows.Add(row);
				bool isEmpty2 = reader.IsEmptyElement;
				reader.ReadStartElement(grid.SerializingRowTag, config.namespace_av);
				if (!isEmpty2)
				{//данные есть
					// Columns are matched in order; a column with no element keeps the new row's
					// default value.
					foreach (var cell in grid.Columns)
					{
						if (reader.LocalName == cell.SerializingTag)
						{
							object val = DBNull.Value;
							if (!reader.IsEmptyElement)
							{
								// A List cell stores only the item's code, and continue skips the
								// assignment below.
								if (cell.Type == GridCellType.List)
								{
									if (!reader.IsEmptyElement)
									{
										reader.ReadStartElement();
										row[cell.Name] = ReadDictionaryListItem(reader).Code;
										reader.ReadEndElement();
										continue;
									}
									else
									{
										reader.ReadStartElement();
									}
								}
								switch (cell.Type)
								{
									case GridCellType.String:
									case GridCellType.Label:
										val = reader.ReadElementContentAsString();
										break;
									case GridCellType.Check:
										if (cell.boolSerializationType == BoolSerializationType.YesNo)
										{
											YesNoClass yn = new YesNoClass(config.namespace_av);
											yn.ReadXml(reader);
											val = (bool)yn.EditValue;
										}
										else
										{
											if (!reader.IsEmptyElement)
											{
												val = reader.ReadElementContentAsBoolean();
											}
											else
											{
												reader.ReadStartElement();
											}
										}
										break;
									case GridCellType.Date:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsDateTime();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
									case GridCellType.Double:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsDouble();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
									case GridCellType.Integer:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsInt();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
								}
							}
							else
							{
								// An empty cell element is stepped over and stored as DBNull.
								reader.Read();
							}
							row[cell.Name] = val;
						}
					}
					reader.ReadEndElement();
				}
			}
			// Marks the loaded rows as unchanged, so the DataTable starts out with no pending
			// changes.
			dt.AcceptChanges();
		}
		/// <summary>
		/// Десериализация вспомогательной таблицы.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="form"></param>
		/// <param name="page"></param>
		/// <param name="ctrl"></param>
		private void DeserGrid(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			bool isEmpty = reader.IsEmptyElement;
			if (reader.LocalName != ctrl.Name)
				return;

			reader.ReadStartElement();
			if (isEmpty)
			{
				return;
			}

			DeserGridBody(reader, form, page, ctrl);
			reader.ReadEndElement();
		}

		private void DeserGridBody(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			Grid grid = ctrl as Grid;
			// i is the model and view row index, and j is the column index. Each model row needs
			// its row element in order, because ReadStartElement throws when one is missing.
			int i = 0;
			torbetraGrid ctrlAPTM = GetControl(form, page.Name, ctrl.Name) as torbetraGrid;

			List<GridCellItem> calcCell = new List<GridCellItem>();

			foreach (var row in grid.Rows)
			{
				bool isEmpty2 = reader.IsEmptyElement;
				reader.ReadStartElement(row.SerializingTag, config.namespace_av);
				if (isEmpty2)
				{
					i++;
				}
				else
				{
					int j = -1;
					foreach (var cell in row.Cells)
					{
						j++;

						if (reader.LocalName == cell.SerializingTag)
						{
							// The stored content of a formula cell is read and discarded; these
							// cells are recalculated at the end, once every input value is in
							// place.
							if (!string.IsNullOrEmpty((cell.FormulaForCalculating ?? "").Trim()))
							{
								reader.ReadElementContentAsString();
								calcCell.Add(cell);
								continue;
							}//рассчитываемые ячейки не читаем
							object val = null;
							if (!reader.IsEmptyElement)
							{
								switch (cell.Type)
								{
									case GridCellType.String:
									case GridCellType.Label:
										val = reader.ReadElementContentAsString();
										break;
									case GridCellType.Check:
										if (cell.boolSerializationType == BoolSerializationType.YesNo)
										{
											YesNoClass yn = new YesNoClass(config.namespace_av);
											yn.ReadXml(reader);
											val = (bool)yn.EditValue;
										}
										else
										{
											if (!reader.IsEmptyElement)
											{
												val = reader.ReadElementContentAsBoolean();
											}
											else
											{
												reader.ReadStartElement();
											}
										}
										break;
									case GridCellType.Date:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsDateTime();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
									case GridCellType.Double:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsDouble();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
									case GridCellType.Integer:
										if (!reader.IsEmptyElement)
										{
											val = reader.ReadElementContentAsInt();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
									case GridCellType.List:
										if (!reader.IsEmptyElement)
										{
											reader.ReadStartElement();
											val = ReadDictionaryListItem(reader).Code;
											reader.ReadEndElement();
										}
										else
										{
											reader.ReadStartElement();
										}
										break;
								}
							}
							else
							{
								// An empty element is stepped over, and val stays null, which
								// clears the cell.
								reader.Read();
							}
							// The value is written to both the view and the model cell.
							ctrlAPTM.gv.SetRowCellValue(i, grid.Columns[j].Name, val);
							grid.Rows[i].Cells[j].EditValue = val;
						}
					}
					i++;
					reader.ReadEndElement();
				}
			}
			// Recalculation runs after all rows are read, so formulas see the loaded values rather
			// than partial ones.
			foreach (var ci in calcCell)
			{
				ctrlAPTM.CalculationHelper.RecalcCellValue(ci);
			}
		}

		private void DeserMetaGrid(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			bool isEmpty = reader.IsEmptyElement;
			if (reader.LocalName != ctrl.Name)
			{
				return;
			}
			reader.ReadStartElement();
			if (isEmpty)
			{
				return;
			}
			// Tables are read in the same order SerMetaGrid wrote them; table types other than
			// these two are skipped.
			foreach (var table in (ctrl as MetaGrid).Tables)
			{
				if (table is Grid)
				{
					DeserGridBody(reader, form, page, table);
				}
				else
					if (table is GridAddedRow)
					{
						DeserGridAddedRowBody(reader, form, page, table);
					}
			}
			reader.ReadEndElement();
		}

		#endregion

		#region боты

		/// <summary>
		/// No tag check here, because DeserControls has already matched the element; an empty
		/// element sets the value to null.
		/// </summary>
		private void DeserSimpleEdit(XmlReader reader, IEditorWindow form, Page page, BaseControl ctrl)
		{
			bool isEmpty = reader.IsEmptyElement;
			torbetraBaseEdit ctrlAPTM = GetControl(form, page.Name, ctrl.Name, page) as torbetraBaseEdit;
			if (isEmpty)
			{
				ctrlAPTM.EditValue = null;
				return;
			}
			// Each ReadElementContentAs call consumes the whole element and converts it by
			// DataType: xs:dateTime, xs:double or xs:int. A mismatch throws, and Deserialize
			// catches it.
			switch ((ctrl as SimpleEdit).DataType)
			{
				case SimpleDataType.String:
					ctrlAPTM.EditValue = reader.ReadElementContentAsString();
					break;
				case SimpleDataType.Bool:
					if ((ctrl as SimpleEdit).boolSerializationType == BoolSerializationType.YesNo)
					{
						YesNoClass yn = new YesNoClass(config.namespace_av);
						yn.ReadXml(reader);
						ctrlAPTM.EditValue = (bool)yn.EditValue;
					}
					else
					{
						ctrlAPTM.EditValue = reader.ReadElementContentAsBoolean();
					}
					break;
				case SimpleDataType.DateTime:
					ctrlAPTM.EditValue = reader.ReadElementContentAsDateTime();

					break;
				case SimpleDataType.Double:
					ctrlAPTM.EditValue = reader.ReadElementContentAsDouble();

					break;
				case SimpleDataType.Integer:
					ctrlAPTM.EditValue = reader.ReadElementContentAsInt();
					break;
			}
		}
		#endregion
		#endregion
	}
}
