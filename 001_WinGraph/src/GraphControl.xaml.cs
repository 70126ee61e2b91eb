/*
 * Shows a tank's logged temperatures, volume and alarms on a Windows Forms chart, lists tank files
 * found under a configured folder, and prints a report. A tank is loaded either by double clicking
 * a tree item or from a tank-connection callback. Loading builds an analyser that fills two shared
 * measurement collections, which are then data-bound to the chart series by fixed index. The
 * analyser also receives the six statistics controls, and each of them calls back RequestDates to
 * zoom the chart to a time range. Print builds a FlowDocument from a chart bitmap and cloned
 * statistics tables, using the same PrintDialog that ShowPrintOptions shows.
 */
namespace WinGraph {
	using System;
	using System.IO;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Forms.DataVisualization.Charting;
	using System.ComponentModel;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Xml;
	using System.Windows.Documents;
	using WinGraphConnection;
	using Color = System.Drawing.Color;

	/// <summary>
	/// Interaction logic for GraphControl.xaml
	/// </summary>
	public partial class GraphControl : System.Windows.Controls.UserControl, INotifyPropertyChanged {

		// Private member variables
		private string filename;
		/// <summary>
		/// Stays null until the first LoadTank, and GraphVisibility tests it to hide the graph view
		/// before any tank is loaded.
		/// </summary>
		private AnalyseData dataAnalyser;
		/// <summary>
		/// Created once in the constructor and handed to every new analyser; the temperature and
		/// volume series are data-bound to it.
		/// </summary>
		private MeasurementCollection dataMeasurement;
		private AlarmMeasurementCollection alarmMeasurement;
		/// <summary>
		/// One instance reused for every popup, with its fields overwritten on each cursor move.
		/// </summary>
		private DetailedValue details;

		// Properties
		public string FileName {
			get { return this.filename; }
			// Both notifications are raised because FileNameWithoutPath is derived from the same
			// field.
			set {
				this.filename = value;
				this.OnPropertyChanged("FileName");
				this.OnPropertyChanged("FileNameWithoutPath");
			}
		}
		public string FileNameWithoutPath {
			// For a path ending in t1.tnk this yields t1.
			get { return System.IO.Path.GetFileNameWithoutExtension(this.filename); }
		}

		#region Implement INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) {
			// Copying the delegate to a local first means a handler that unsubscribes between the
			// null check and the call cannot cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		/// <summary>
		/// These index myChart.Series and are valid only because the constructor adds the series in
		/// the order alarm, volume, then the four temperature series, so TEMP_INDEX to TEMP_INDEX +
		/// 3 are stop, cool, clean and empty.
		/// </summary>
		const int ALARM_INDEX = 0;
		const int VOLUME_INDEX = 1;
		const int TEMP_INDEX = 2;

		/// <summary>
		/// Shared by ShowPrintOptions and Print, so printer and page choices made in the dialog
		/// carry into Print.
		/// </summary>
		private PrintDialog printDialog = new PrintDialog();
		public GraphControl() {
			this.InitializeComponent();
			this.dataMeasurement = new MeasurementCollection();
			this.alarmMeasurement = new AlarmMeasurementCollection();

			// Setup area for the chart
			ChartArea chartarea = new ChartArea();
			chartarea.AxisX.IsStartedFromZero = false;
			chartarea.AxisX.MajorGrid.LineColor = Color.FromArgb(50, 0, 0, 0);
			chartarea.AxisX.ScrollBar.Size = 16;
			chartarea.AxisX.ScrollBar.BackColor = Color.FromArgb(255, 230, 230, 230);
			chartarea.AxisX.LabelStyle.Format = "yyyy-MM-dd\nHH:mm:ss";
			// X values are OLE Automation dates counted in days, so 10/(24*60) days is ten
			// minutes, the narrowest zoom window allowed.
			chartarea.AxisX.ScaleView.MinSize = 10/(24.0*60);
			chartarea.AxisX2.Enabled = AxisEnabled.False;
			chartarea.AxisY.Enabled = AxisEnabled.True;
			chartarea.AxisY.MajorGrid.Enabled = false;
			// The 0 to 80 range passes through the configured temperature unit; LoadTank later
			// replaces the maximum with one based on the tank data.
			chartarea.AxisY.Minimum = Settings.Instance.TemperatureUnit.GetValue(0);
			chartarea.AxisY.Maximum = Settings.Instance.TemperatureUnit.GetValue(80);
			chartarea.AxisY2.Enabled = AxisEnabled.True;
			chartarea.AxisY2.MajorGrid.Enabled = false;
			chartarea.AxisY2.Minimum = 0;
			// The secondary axis carries the volume and alarm series; 0 to 2000 holds only until a
			// tank is loaded.
			chartarea.AxisY2.Maximum = 2000;
			chartarea.CursorY.IsUserEnabled = true;
			chartarea.CursorY.IsUserSelectionEnabled = true;
			chartarea.CursorY.LineWidth = 0;
			chartarea.CursorY.Interval = 10;
			chartarea.CursorX.IsUserEnabled = true;
			chartarea.CursorX.IsUserSelectionEnabled = true;
			chartarea.CursorX.IntervalType = DateTimeIntervalType.Seconds;
			// Together with the seconds interval type, this makes the X cursor snap to 10 second
			// steps.
			chartarea.CursorX.Interval = 10;
            chartarea.CursorX.LineColor = Color.Black;
			chartarea.BackGradientStyle = GradientStyle.TopBottom;
			chartarea.BackColor = Color.FromArgb(255, 255, 255, 255);
			chartarea.BackSecondaryColor = Color.FromArgb(255, 220, 220, 255);
			// Each series attaches to the area through this name in its ChartArea property.
			chartarea.Name = "ChartArea1";

			// Setup the chart
			this.myChart.BorderlineColor = Color.Black;
			this.myChart.BorderlineDashStyle = ChartDashStyle.Solid;
			this.myChart.AntiAliasing = AntiAliasingStyles.None;
			this.myChart.ChartAreas.Add(chartarea);
			this.myChart.IsSoftShadows = false;
			this.myChart.BackColor = Color.White;
			this.myChart.Location = new System.Drawing.Point(0, 0);

			// Add standard data lines
			Series seriesStop = new Series();
			seriesStop.ChartArea = "ChartArea1";
			seriesStop.ChartType = SeriesChartType.FastLine;
			seriesStop.Name = "series1";
			seriesStop.XValueType = ChartValueType.DateTime;
			seriesStop.YValueType = ChartValueType.Double;
			seriesStop.Color = Color.Black;
			seriesStop.BorderWidth = 2;
			Series seriesCool = new Series();
			seriesCool.ChartArea = "ChartArea1";
			seriesCool.ChartType = SeriesChartType.FastLine;
			seriesCool.Name = "series2";
			seriesCool.XValueType = ChartValueType.DateTime;
			seriesCool.YValueType = ChartValueType.Double;
			seriesCool.Color = Color.Blue;
			seriesCool.BorderWidth = 2;
			Series seriesClean = new Series();
			seriesClean.ChartArea = "ChartArea1";
			seriesClean.ChartType = SeriesChartType.FastLine;
			seriesClean.Name = "series3";
			seriesClean.XValueType = ChartValueType.DateTime;
			seriesClean.YValueType = ChartValueType.Double;
			seriesClean.Color = Color.Green;
			seriesClean.BorderWidth = 2;
			Series seriesEmpty = new Series();
			seriesEmpty.ChartArea = "ChartArea1";
			seriesEmpty.ChartType = SeriesChartType.FastLine;
			seriesEmpty.Name = "series4";
			seriesEmpty.XValueType = ChartValueType.DateTime;
			seriesEmpty.YValueType = ChartValueType.Double;
            seriesEmpty.Color = Color.Purple;
			seriesEmpty.BorderWidth = 2;
			Series seriesVolume = new Series();
			seriesVolume.ChartArea = "ChartArea1";
			seriesVolume.ChartType = SeriesChartType.FastLine;
			seriesVolume.Name = "seriesVolume";
			seriesVolume.XValueType = ChartValueType.DateTime;
			// Volume is plotted against the secondary Y axis, not the temperature axis.
			seriesVolume.YAxisType = AxisType.Secondary;
			seriesVolume.YValueType = ChartValueType.Double;
			seriesVolume.Color = Color.Brown;
			seriesVolume.BorderWidth = 2;

			// Add alarm
			Series seriesAlarm = new Series();
			seriesAlarm.ChartArea = "ChartArea1";
			// The alarm series is a semi-transparent filled area on the secondary axis, so its
			// height is read against the volume scale.
			seriesAlarm.ChartType = SeriesChartType.Area;
			seriesAlarm.Name = "seriesAlarm";
			seriesAlarm.XValueType = ChartValueType.DateTime;
			seriesAlarm.YValueType = ChartValueType.Double;
			seriesAlarm.YAxisType = AxisType.Secondary;
			seriesAlarm.Color = Color.FromArgb(80, 255, 0, 0);

			// Add points to chart
			this.myChart.Series.Add(seriesAlarm);
			this.myChart.Series.Add(seriesVolume);
			this.myChart.Series.Add(seriesStop);
			this.myChart.Series.Add(seriesCool);
			this.myChart.Series.Add(seriesClean);
			this.myChart.Series.Add(seriesEmpty);
			this.myChart.TabIndex = 0;
			this.myChart.Text = "chart1";
			// The same handler is also called directly from myChart_MouseMove.
			this.myChart.CursorPositionChanged += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.CursorEventArgs>(myChart_CursorPositionChanged);

			// Bindings inside GraphViewer resolve against this control, whose changes are
			// announced through OnPropertyChanged.
			this.GraphViewer.DataContext = this;

			this.details = new DetailedValue();
			// All six statistics controls share RequestDates, so choosing a date range in any of
			// them zooms the chart.
			this.alarmControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);
			this.cleaningControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);
			this.coolingControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);
			this.pickupControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);
			this.stopControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);
			this.unitControl.RequestDateHandler = new DateSetter.RequestDate(this.RequestDates);

			// The Preview (tunnelling) event lets the handler see the click before the tree items
			// handle it.
			this.dbTree.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(dbTree_MouseDown);

			// Register on tank connection
			TankConnection.Instance.Register(OnConnection);
		}
		public Visibility GraphVisibility {
			// Hidden rather than Collapsed keeps the graph's layout space while it is not shown.
			get { if (this.dataAnalyser != null) { return Visibility.Visible; } return Visibility.Hidden; }
		}

		private void myChart_CursorPositionChanged(object sender, System.Windows.Forms.DataVisualization.Charting.CursorEventArgs e) {
			// The position is NaN when the cursor has not been placed in the chart area, in which
			// case nothing is shown.
			double time = this.myChart.ChartAreas[0].CursorX.Position;
			if (!double.IsNaN(time)) {
				this.details.Time = DateTime.FromOADate(time);
				// Values come from the current tank's log entry at the cursor time; with no tank
				// or no entry, no popup opens.
				Tank tank = TankHandler.Instance.CurrentTank;
				if (tank != null) {
					DishwashLogEntry point = tank.GetDishwashLogEntry(this.details.Time);
					if (point != null) {
						// Create detailed point
						this.details.Temp = point.Temperature;
						this.details.Volume = point.Volume;
						this.details.Alarms = this.dataAnalyser.FindActiveAlarms(this.details.Time);
						// Each relay flag is decoded from the entry's RelayBits through WHConfig.
						this.details.MilkValve = WHConfig.WasRelayActive(WHConfig.RELAY_VALVE, point.RelayBits);
						this.details.CleaningPump = WHConfig.WasRelayActive(WHConfig.RELAY_PUMP, point.RelayBits);
						this.details.CoolingUnit = WHConfig.WasRelayActive(WHConfig.RELAY_COMPRESSOR, point.RelayBits);
						this.details.State = point.State;

						// Show information
						this.DetailPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
						// Clearing DataContext before assigning the same DetailedValue instance
						// forces the bindings to re-read it, because assigning an unchanged
						// reference would not refresh them.
						this.DetailPopup.DataContext = null;
						this.DetailPopup.DataContext = this.details;
						// With StaysOpen false, the popup closes when the user clicks elsewhere.
						this.DetailPopup.StaysOpen = false;
						this.DetailPopup.IsOpen = true;
					}
				}
			}
		}
		private void myChart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			System.Drawing.PointF point = new System.Drawing.PointF(e.X, e.Y);
			// This converts the mouse pixel to an X cursor position, then runs the cursor handler
			// directly, passing null event arguments that it does not read.
			this.myChart.ChartAreas[0].CursorX.SetCursorPixelPosition(point, false);
			this.myChart_CursorPositionChanged(sender, null);
		}

		/// <summary>
		/// A tank connection change has occured
		/// </summary>
		private void OnConnection(bool state) {
			// Must be called on connection only
			if (state && TankConnection.Instance.Filename != "") {
				this.LoadTank(TankConnection.Instance.Filename);
				this.LoadTree();
			}
		}

		/// <summary>
		/// Sets FileName, replaces the analyser with a new one wired to the statistics controls and
		/// shared collections, and announces GraphVisibility. If the analyser load succeeds, it
		/// rescales the axes, rebinds every series and resets the zoom; otherwise it shows an error
		/// box.
		/// </summary>
		public void LoadTank(string filename) {
			// Show wait operation
			Application.Current.MainWindow.Cursor = Cursors.Wait;

			// Load the selected tank
			this.FileName = filename;

			// Create analyser
			this.dataAnalyser = new AnalyseData(this.alarmControl, this.pickupControl, this.coolingControl,
				this.cleaningControl, this.unitControl, this.stopControl, this.dataMeasurement, this.alarmMeasurement);

			// Show view on filename
			this.OnPropertyChanged("GraphVisibility");

			// Analyse data and create measurements
			double max_temperature = 10;
			// Both maxima start at 10 and are passed by reference for the analyser to overwrite
			// with the tank's values.
			double max_volume = 10;
			if (this.dataAnalyser.LoadTank(filename, ref max_temperature, ref max_volume)) {
				// The converted temperature maximum gets 10 added and is truncated, so a converted
				// maximum of 4.3 gives an axis top of 14.
				this.myChart.ChartAreas[0].AxisY.Maximum = Math.Truncate(Settings.Instance.TemperatureUnit.GetValue(max_temperature) + 10);
				this.myChart.ChartAreas[0].AxisY.Interval = 10;
				// The integer division rounds down to a multiple of 10; for a max_volume of
				// 1234.5, the floor of 1284.5 is 1284, divided by 10 gives 128, so the axis top is
				// 1280.
				this.myChart.ChartAreas[0].AxisY2.Maximum = 10 * ((int)Math.Floor(max_volume + 50) / 10);

				// Add alarm
				this.myChart.Series[ALARM_INDEX].Points.DataBind(this.alarmMeasurement, "Date", "Alarm", "");
				// DataBind reads the named Date and value properties from each item of the
				// collection and replaces the series' points.
				this.myChart.Series[VOLUME_INDEX].Points.DataBind(this.dataMeasurement, "Date", "Volume", "");
				this.myChart.Series[TEMP_INDEX + 0].Points.DataBind(this.dataMeasurement, "Date", "StopTemp", "");
				this.myChart.Series[TEMP_INDEX + 1].Points.DataBind(this.dataMeasurement, "Date", "CoolTemp", "");
				this.myChart.Series[TEMP_INDEX + 2].Points.DataBind(this.dataMeasurement, "Date", "CleanTemp", "");
				this.myChart.Series[TEMP_INDEX + 3].Points.DataBind(this.dataMeasurement, "Date", "EmptyTemp", "");

				// Reset zoom on x axis
				this.myChart.ChartAreas[0].AxisX.ScaleView.Size = double.NaN;
				this.myChart.ChartAreas[0].AxisX.ScaleView.Position = double.NaN;
				this.myChart.ChartAreas[0].AxisX.ScaleView.SizeType = DateTimeIntervalType.Auto;
			}
			else {
				ErrorBox.Show(Properties.Resources.etOpenTank);
			}

			// Restore cursor
			Application.Current.MainWindow.Cursor = null;
		}
		/// <summary>
		/// Shows or hides the series groups; the secondary axis is hidden together with the volume
		/// series.
		/// </summary>
		public void Display(bool temperatures, bool volume, bool alarms) {
			if (volume) {
				this.myChart.ChartAreas[0].AxisY2.Enabled = System.Windows.Forms.DataVisualization.Charting.AxisEnabled.True;
			}
			else {
				this.myChart.ChartAreas[0].AxisY2.Enabled = System.Windows.Forms.DataVisualization.Charting.AxisEnabled.False;
			}
			this.myChart.Series[ALARM_INDEX].Enabled = alarms;
			this.myChart.Series[VOLUME_INDEX].Enabled = volume;
			// Covers the four temperature series stored from TEMP_INDEX onwards.
			for (int index = TEMP_INDEX; index < TEMP_INDEX + 4; index++) {
				this.myChart.Series[index].Enabled = temperatures;
			}
		}

		/// <summary>
		/// Alarm control requested change of dates
		/// </summary>
		private void RequestDates(DateTime from, DateTime to) {
			// The window is padded by 1/20 of its length on each side; a 2 hour range gets 6
			// minutes of padding, while a 10 minute range would get 30 seconds and is raised to
			// the 1 minute floor.
			TimeSpan pad = new TimeSpan((to.Ticks - from.Ticks)/20);
			if (pad.TotalMinutes < 1) {
				pad = new TimeSpan(0, 1, 0);
			}
			from = from.Subtract(pad);
			to = to.Add(pad);
			// OA dates are used because the X axis stores its values in that form.
			this.myChart.ChartAreas[0].AxisX.ScaleView.Zoom(from.ToOADate(), to.ToOADate());
		}

		private void dbTree_MouseDown(object sender, MouseButtonEventArgs e) {
			// Detect double click on a selectable item
			if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2) {
				TreeView tree = sender as TreeView;
				ImageTreeViewItem item = tree.SelectedItem as ImageTreeViewItem;
				if (item != null) {
					string fileName = item.Tag as string;
					// Folder items also hold a path in Tag, so the .tnk check separates tank files
					// from folders.
					if (fileName != null && fileName.EndsWith(".tnk")) {
						this.LoadTank(fileName);
					}
				}
			}
		}

		/// <summary>
		/// Depth first, each level adds its folders before its .tnk files. Every item's Tag is the
		/// parent's Tag plus a backslash and the entry name, so the root Tag must be set before the
		/// first call.
		/// </summary>
		private void DirSearch(DirectoryInfo dir, ItemsControl root) {
			// Reentrant recursive search for directories
			foreach (DirectoryInfo subDir in dir.GetDirectories()) {
				ImageTreeViewItem item = new ImageTreeViewItem();
				item.Text = subDir.Name;
				item.SelectedImage = this.FindResource("imgFolder") as ImageSource;
				item.Tag = (string)root.Tag + @"\" + subDir.Name;
				root.Items.Add(item);
				this.DirSearch(subDir, item);
			}

			// Look for files in this directory as well
			foreach(FileInfo subFile in dir.GetFiles("*.tnk")) {
				ImageTreeViewItem item = new ImageTreeViewItem();
				item.Text = Path.GetFileNameWithoutExtension(subFile.Name);
				item.SelectedImage = this.FindResource("imgTank") as ImageSource;
				item.Tag = (string)root.Tag + @"\" + subFile.Name;
				root.Items.Add(item);
			}
		}

		/// <summary>
		/// Find all tank files in archive
		/// </summary>
		public void LoadTree() {
			// The tree is cleared even when the folder is missing, which leaves it empty.
			this.dbTree.Items.Clear();
			DirectoryInfo dir = new DirectoryInfo(Settings.Instance.TankPath);
			if (dir.Exists) {
				// Seeds the path that DirSearch extends into each item's Tag.
				this.dbTree.Tag = dir.FullName;
				this.DirSearch(dir, this.dbTree);
			}
		}

		#region Print Document
		/// <summary>
		/// Clone an element through XAML, replacing custom controls
		/// </summary>
		private UIElement cloneElement(UIElement orig) {
			if (orig == null) return null;
			// The element is serialized to XAML and read back so that it yields a separate element
			// tree. The original stays in the window, while the copy can be placed in the print
			// document.
			string s = XamlWriter.Save(orig);

			//custom controls can't deserialize, so replace
			s = ConvertCustomControlsToTextBlocks(s);

			StringReader stringReader = new System.IO.StringReader(s);
			XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings());
			return (UIElement)XamlReader.Load(xmlReader);
		}

		/// <summary>
		/// Find controls in sets of nodes
		/// </summary>
		string ConvertCustomControlsToTextBlocks(string s) {
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external entities or DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(s);

			XmlNode root = doc.DocumentElement;
			// The prefix must be read before RemoveNameSpaceDefinition deletes the declaration
			// that holds it.
			string namespacePrefix = GetNamespacePrefix(root, "WinGraph");

			RemoveNameSpaceDefinition(root, "WinGraph");
			ReplaceCusomControls(doc, root, namespacePrefix);
			return doc.OuterXml;
		}

		string GetNamespacePrefix(XmlNode root, string name) {

			// Returns the first xmlns attribute whose value contains the name: xmlns:w gives w, a
			// default xmlns declaration gives xmlns itself, and no match gives an empty string.
			foreach (XmlAttribute attribute in root.Attributes) {
				if (attribute.Name.Contains("xmlns") && attribute.Value.Contains(name)) {
					if (attribute.Name.StartsWith("xmlns:")) {
						return attribute.Name.Substring(6);
					}
					else {
						return attribute.Name;
					}
				}
			}
			return "";
		}

		void ReplaceCusomControls(XmlDocument doc, XmlNode root, string namespacePrefix) {

			// Matches elements anywhere in the document whose qualified name contains the prefix
			// followed by a colon.
			XmlNodeList nodes = root.SelectNodes("//*[contains(name(),'"+namespacePrefix+":')]");
			foreach (XmlNode node in nodes) {

				// The TextBlock is created in the root element's namespace so it parses as a
				// standard element.
				XmlElement replacement = doc.CreateElement("TextBlock", root.NamespaceURI);

				//create new attributes,copying old values where needed   
				XmlAttribute nameAttribute = CopyAttribute(doc, node, "Name");
				XmlAttribute columnAttribute = CopyAttribute(doc, node, "Grid.Column");
				XmlAttribute rowAttribute = CopyAttribute(doc, node, "Grid.Row");
				XmlAttribute textAttribute = doc.CreateAttribute("Text");
				// The text is the value of the element's first child, which holds text only when
				// the control serialized its content as text.
				textAttribute.Value = node.FirstChild.Value;

				//add attributes to the replacemen node  
				if (node.Attributes.GetNamedItem("Name") != null)
					replacement.Attributes.Append(nameAttribute);
				replacement.Attributes.Append(textAttribute);
				if (node.Attributes.GetNamedItem("Grid.Column") != null)
					replacement.Attributes.Append(columnAttribute);
				if (node.Attributes.GetNamedItem("Grid.Row") != null)
					replacement.Attributes.Append(rowAttribute);

				//now replace  
				node.ParentNode.ReplaceChild(replacement, node);
			}
		}

		//helper function  
		//  to  copy an attribute  
		//  if it exists  
		private XmlAttribute CopyAttribute(XmlDocument doc, XmlNode node, string attribute) {
			// Builds a new attribute owned by doc, taking the node's value for that name or an
			// empty string when the node has none.
			XmlAttribute attr = doc.CreateAttribute(attribute);
			if (node.Attributes.GetNamedItem(attribute) != null)
				attr.Value = node.Attributes.GetNamedItem(attribute).Value;
			else
				attr.Value = "";
			return attr;
		}

		//helper function to  
		//  remove NameSpace definition  
		//  from the XML doc  
		private static void RemoveNameSpaceDefinition(XmlNode root, string value) {
			// Returning right after the removal ends the enumeration, so the changed attribute
			// collection is not iterated further.
			foreach (XmlAttribute attribute in root.Attributes) {
				if (attribute.Name.Contains("xmlns") && attribute.Value.Contains(value)) {
					root.Attributes.RemoveNamedItem(attribute.Name);
					return;
				}
			}
		}

		/// <summary>
		/// Appends to the document a bordered title, a cloned copy of the summary box, and a table.
		/// The table has a header row from the grid columns, a spacer row whose thick top border
		/// spans every column, and one row per list item.
		/// </summary>
		public void PrintToDocument(string title, GroupBox summary, GridView titles, ListView data, FlowDocument document) {
			FancyDateConverter dateConverter = new FancyDateConverter();
			FancyDurationConverter durationConverter = new FancyDurationConverter();
			FancyTemperatureConverter temperatureConverter = new FancyTemperatureConverter();

			// Create title
			FontFamily fontFam = new FontFamily("Verdana");
			Paragraph para = new Paragraph(new Bold(new Run(title)));
			para.BreakPageBefore = false;
			para.FontFamily = fontFam;
			para.FontSize = 14;
			para.BorderBrush = Brushes.Black;
			para.BorderThickness = new Thickness(1);
			para.TextAlignment = System.Windows.TextAlignment.Center;
			document.Blocks.Add(para);

			// Create summary
			GroupBox groupSummary = (GroupBox)cloneElement(summary);
			// The header is cleared because the title paragraph above already names the section.
			groupSummary.Header = "";
			groupSummary.FontFamily = fontFam;
			groupSummary.FontSize = 10;
			BlockUIContainer container = new BlockUIContainer(groupSummary);
			document.Blocks.Add(container);

			// Create table
			Table table = new Table();
			int colCount;
			for (colCount = 0; colCount < titles.Columns.Count; colCount++) {
				table.Columns.Add(new TableColumn());
			}
			table.RowGroups.Add(new TableRowGroup());
			table.RowGroups[0].Rows.Add(new TableRow());
			TableRow row = table.RowGroups[0].Rows[0];
			row.FontFamily = fontFam;
			row.FontSize = 10;
			foreach (GridViewColumn c in titles.Columns) {
				row.Cells.Add(new TableCell(new Paragraph(new Bold(new Run(c.Header.ToString())))));
			}
			table.RowGroups[0].Rows.Add(new TableRow());
			row = table.RowGroups[0].Rows[1];
			row.Cells.Add(new TableCell());
			row.Cells[0].ColumnSpan = titles.Columns.Count;
			row.Cells[0].BorderThickness = new Thickness(0, 5, 0, 0);
			row.Cells[0].BorderBrush = Brushes.Black;
			// Row 0 is the header and row 1 the spacer, so incrementing before use puts the first
			// data row at index 2.
			int dataRow = 1;
			// Each list item must be an IndexData, and GetColumnData is asked for each column
			// position in turn.
			foreach (IndexData list in data.Items) {
				table.RowGroups[0].Rows.Add(new TableRow());
				dataRow++;
				row = table.RowGroups[0].Rows[dataRow];
				row.FontFamily = fontFam;
				row.FontSize = 10;
				for (int count = 0; count < titles.Columns.Count; count++) {
					// Convert cell content
					object value = list.GetColumnData(count);
					// Types are matched exactly: DateTime and TimeSpan values go through their
					// converters, and every double is formatted by the temperature converter.
					if (value.GetType() == typeof(DateTime)) {
						row.Cells.Add(new TableCell(
							new Paragraph(new Run((string)dateConverter.Convert((DateTime)value, null, null, null)))));
					}
					else if (value.GetType() == typeof(TimeSpan)) {
						row.Cells.Add(new TableCell(
							new Paragraph(new Run((string)durationConverter.Convert((TimeSpan)value, null, null, null)))));
					}
					else if (value.GetType() == typeof(double)) {
						row.Cells.Add(new TableCell(
							new Paragraph(new Run((string)temperatureConverter.Convert((double)value, null, null, null)))));
					}
					else {
						row.Cells.Add(new TableCell(
							new Paragraph(new Run(value.ToString()))));
					}
				}
			}

			// Add table to document
			document.Blocks.Add(table);
		}
		public void Print(bool printGraph, bool printAlarms, bool printPickup, bool printCooling, bool printCleaning, 
			bool printUnit, bool printStops) {
			// Create a document for printing
			FlowDocument document = new FlowDocument();
			FontFamily fontFam = new FontFamily("Verdana");
			Tank tank = TankHandler.Instance.CurrentTank;
			FancyDateConverter dateConverter = new FancyDateConverter();

			// Create report title and summary
			Paragraph paraTitle = new Paragraph(new Bold(new Run(WinGraph.Properties.Resources.otTankReport)));
			paraTitle.BreakPageBefore = false;
			paraTitle.FontFamily = fontFam;
			paraTitle.FontSize = 14;
			paraTitle.BorderBrush = Brushes.Black;
			paraTitle.BorderThickness = new Thickness(1);
			paraTitle.TextAlignment = System.Windows.TextAlignment.Center;
			document.Blocks.Add(paraTitle);
			Paragraph paraSummary = new Paragraph();
			paraSummary.FontFamily = fontFam;
			paraSummary.FontSize = 12;
			paraSummary.Inlines.Add(new Bold(new Run(WinGraph.Properties.Resources.otSerialNumber + ": " + tank.SerialNumber)));
			paraSummary.Inlines.Add(new LineBreak());
			paraSummary.Inlines.Add(new Bold(new Run(WinGraph.Properties.Resources.otWinMaster + ": " + tank.WinMasterCode)));
			paraSummary.Inlines.Add(new LineBreak());
			// Only the first ten characters of each converted date are kept, for the first, last
			// and current dates.
			paraSummary.Inlines.Add(new Bold(new Run(WinGraph.Properties.Resources.otFrom + " " +
				((string)dateConverter.Convert(tank.FirstDate, null, null, null)).Substring(0, 10) + " " +
				WinGraph.Properties.Resources.otTo.ToLower() + " " +
				((string)dateConverter.Convert(tank.LastDate, null, null, null)).Substring(0, 10) + " (" +
				WinGraph.Properties.Resources.otPrintedAt + " " +
				((string)dateConverter.Convert(DateTime.Now, null, null, null)).Substring(0, 10) + ")")));
			document.Blocks.Add(paraSummary);

			// Print graph
			if (printGraph) {
				Image graphImage = new Image();
				// The chart is a Windows Forms control, so it is rendered to a temporary bitmap
				// file that WPF loads whole as an image; the file is then deleted.
				string tempFileName = Path.GetTempFileName();
				this.myChart.SaveImage(tempFileName, System.Drawing.Imaging.ImageFormat.Bmp);
				// BitmapCacheOption.OnLoad reads the pixels while the frame is created, which is
				// what allows the file to be deleted on the next line.
				ImageSource graphImageSource = BitmapFrame.Create(new Uri(tempFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				File.Delete(tempFileName);
				graphImage.Source = graphImageSource;
				BlockUIContainer graphContainer = new BlockUIContainer(graphImage);
				document.Blocks.Add(graphContainer);
			}

			// Print all statistics
			if (printAlarms) {
				// Sections follow this fixed order, whatever order the flags were chosen in.
				this.PrintToDocument(WinGraph.Properties.Resources.otAlarms, this.alarmControl.summaryGroup,
					this.alarmControl.gridAlarm, this.alarmControl.listAlarm, document);
			}
			if (printPickup) {
				this.PrintToDocument(WinGraph.Properties.Resources.otPickupTemperature, this.pickupControl.summaryGroup,
					this.pickupControl.gridPickup, this.pickupControl.listPickup, document);
			}
			if (printCooling) {
				this.PrintToDocument(WinGraph.Properties.Resources.otCoolingTemperature, this.coolingControl.summaryGroup, 
					this.coolingControl.gridCooling, this.coolingControl.listCooling, document);
			}
			if (printCleaning) {
				this.PrintToDocument(WinGraph.Properties.Resources.otCleaningCycle, this.cleaningControl.summaryGroup,
					this.cleaningControl.gridCleaning, this.cleaningControl.listCleaning, document);
			}
			if (printUnit) {
				this.PrintToDocument(WinGraph.Properties.Resources.otCoolingUnit, this.unitControl.summaryGroup,
					this.unitControl.gridUnit, this.unitControl.listUnit, document);
			}
			if (printStops) {
				this.PrintToDocument(WinGraph.Properties.Resources.otStops, this.stopControl.summaryGroup,
					this.stopControl.gridStop, this.stopControl.listStop, document);
			}

			// Setup print options
			document.ColumnWidth = this.printDialog.PrintableAreaWidth;
			document.PageWidth = this.printDialog.PrintableAreaWidth;
			document.PageHeight = this.printDialog.PrintableAreaHeight;
			document.PagePadding = new Thickness(50);
			IDocumentPaginatorSource idpSource = document;

			// Show print preview and send to printer if requested
			this.printDialog.PrintDocument(idpSource.DocumentPaginator, WinGraph.Properties.Resources.otTankReport);			
		}
		#endregion

		public Nullable<Boolean> ShowPrintOptions() {
			// Returns true when the user accepts the dialog, and false or null otherwise.
			return this.printDialog.ShowDialog();
		}
	}
}
