/*
 * Lets the user edit the connected unit's configuration parameters in a property grid and send
 * them back to the unit. On load, UpdateProperties pairs the nominal parameter list, adjusted for
 * one older version string, with the values read through TankConnection. It builds one
 * CustomProperty per parameter in list order, so index i in properties, configValues and the
 * config list refers to the same parameter. Phone numbers, dial number, APN and PIN are hidden
 * from the grid and exposed instead as string properties, each packed into several integer
 * parameters. Apply writes the grid back into configValues and downloads it, while import and
 * export move the values through an XML file keyed by parameter name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Xml;

namespace WinGraph
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for HasUnsavedChanges and the string properties the window exposes through
        /// DataContext = this; UpdateGUI raises it for every packed field after the grid is
        /// rebuilt.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber nothing is listening, so the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set by grid edits, by the string property setters and by import; cleared after Apply has
        /// started the download.
        /// </summary>
        private bool hasUnsavedChanges;
        public bool HasUnsavedChanges
        {
            get
            {
                return hasUnsavedChanges;
            }
            set
            {
                hasUnsavedChanges = value;
                // Notifies on every assignment, even when the value is the same.
                NotifyPropertyChanged("HasUnsavedChanges");
            }
        }

        /// <summary>
        /// Built by UpdateProperties and null until the window has loaded, which is why the string
        /// getters and setters check it before touching any parameter.
        /// </summary>
        private CustomProperties properties;

        /// <summary>
        /// Raw parameter values in the same order as properties: read from the connection, or
        /// zero-filled when offline, and overwritten by Apply before the download.
        /// </summary>
        private int[] configValues;
        
        /// <summary>
        /// Each phone number spans four parameters, the key plus suffix a to d, with four
        /// characters per parameter; see GetPhoneNumber.
        /// </summary>
        public String PhoneNumber1
        {
            get { return GetPhoneNumber("11a_sms_tel_0"); }
            set { SetPhoneNumber("11a_sms_tel_0", value); }
        }
        public String PhoneNumber2
        {
            get { return GetPhoneNumber("11a_sms_tel_1"); }
            set { SetPhoneNumber("11a_sms_tel_1", value); }
        }
        public String PhoneNumber3
        {
            get { return GetPhoneNumber("11a_sms_tel_2"); }
            set { SetPhoneNumber("11a_sms_tel_2", value); }
        }
        public String PhoneNumber4
        {
            get { return GetPhoneNumber("11a_sms_tel_3"); }
            set { SetPhoneNumber("11a_sms_tel_3", value); }
        }
        public String PhoneNumber5 
        {
            get { return GetPhoneNumber("11a_sms_tel_4"); }
            set { SetPhoneNumber("11a_sms_tel_4", value); }
        }
        public String Version 
        {
            // Empty when no tank is connected; each '/' in the version text becomes a line break
            // for display.
            get { return TankConnection.Instance.GetVersion().Replace("/", "\n"); }
        }
        public String TankFeatureId
        {
            get { return TankConnection.Instance.GetFeatureId(); }
        }
        public String DialNumber 
        {
            get { return GetPhoneNumber("12b_gprs_dial_0"); }
            set { SetPhoneNumber("12b_gprs_dial_0", value); }
        }
        public String APN 
        {
            // The APN is spread over the parameters with suffixes 'a' through 'k', eleven in all
            // at four characters each, so at most 44 characters are kept.
            get { return GetString("12a_gprs_apn_0", 'a', 'k'); }
            set { SetString("12a_gprs_apn_0", 'a', 'k', value); }
        }

        public String PIN
        {
            get { 
                // -1 stands for no PIN and also covers the time before properties exists.
                int value = -1;
                if (properties != null)
                {
                    value = (int)(properties.GetProperty("12c_gprs_pin").Value);
                }

                if(value==-1)
                {
                    return "";
                } else {
                    // Zero-padded to four digits, e.g. 42 shows as "0042".
                    return value.ToString("0000");
                }
            }
            set 
            { 
                int number;
                // Text that is not an integer, including an empty box, stores -1 so the getter
                // shows an empty field; "0042" stores 42.
                if(int.TryParse(value,out number))
                {
                    properties.GetProperty("12c_gprs_pin").Value = number;
                } else {
                    properties.GetProperty("12c_gprs_pin").Value = -1;
                }
                HasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Created once per window and reused by every export and import click.
        /// </summary>
        System.Windows.Forms.SaveFileDialog exportDialog = new System.Windows.Forms.SaveFileDialog();
        System.Windows.Forms.OpenFileDialog importDialog = new System.Windows.Forms.OpenFileDialog();

        public SettingsWindow()
        {
            // Loaded fires only after InitializeComponent has created propertyGrid, which
            // UpdateProperties fills.
            Loaded += SettingsWindow_Loaded;
            InitializeComponent();

            // Runs here, before Loaded triggers UpdateProperties, which may apply
            // WHConfigDiff.diff103to102.
            WHConfigDiff.initDiffs();
   
            // Bindings resolve against this window's own properties.
            DataContext = this;

            exportDialog.Title = Properties.Resources.otExportUnitSettings;
            exportDialog.RestoreDirectory = true;
            exportDialog.Filter = "Argos Settings (*.argos)|*.argos|All files (*.*)|*.*";
            exportDialog.DefaultExt = "arsettings";
            importDialog.Title = Properties.Resources.otImportUnitSettings;
            importDialog.RestoreDirectory = true;
            importDialog.Filter = "Argos Settings (*.argos)|*.argos|All files (*.*)|*.*";
            importDialog.DefaultExt = "arsettings";

            // Any edit in the grid marks the settings unsaved.
            propertyGrid.PropertyValueChanged +=
                 new System.Windows.Forms.PropertyValueChangedEventHandler(
                     this.propertyGrid_PropertyValueChanged);

            // Categorized sorting groups rows by the category caption passed into each
            // CustomProperty.
            propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            propertyGrid.ToolbarVisible = false;
         
        }

        private void SettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the grid on first load; ResultHandler rebuilds it after each Apply.
            UpdateProperties();
        }

        private void propertyGrid_PropertyValueChanged(
            object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            HasUnsavedChanges = true;
        }


        /// <summary>
        /// Starts from the nominal parameter list and, when the unit's version string begins with
        /// the 1.0.2 prefix tested below, adjusts it with WHConfigDiff.diff103to102. When offline,
        /// GetVersion returns an empty string, so the nominal list is used unchanged.
        /// </summary>
        private CalraLor.ConfigValues getConfigurablesMatchingCurrentVersion() 
        {
            CalraLor.ConfigValues res = WHConfig.Instance.NominalValues.VALUES.copy();

            string versionString = TankConnection.Instance.GetVersion();
            bool is102 = versionString.StartsWith("ValsavikVS version 1.0.2");

            if (is102) 
            {
                res.diffValues(WHConfigDiff.diff103to102);
            }

            return res;
        }

        /// <summary>
        /// Reads the unit's parameters into configValues. A null array means no connection: an info
        /// box is shown and a zero-filled array sized to the config list is used, so the grid still
        /// opens. A length mismatch means the unit and the list disagree, so the window closes and
        /// false tells UpdateProperties to stop.
        /// </summary>
        private bool getConfigValues(CalraLor.ConfigValues currentConfig) 
        {
            TankConnection.Instance.GetConfigValues(out configValues);
            if (configValues == null)
            {
                InfoBox.Show(WinGraph.Properties.Resources.itOfflineMode);
                configValues = new int[currentConfig.Count()];
            } else if (configValues.Length != currentConfig.Count()) {
                ErrorBox.Show(WinGraph.Properties.Resources.etConfigCorrupt);
                Close();
                return false;
            }

            return true;
        }

        /// <summary> 
        /// Create properties stucture from configuration list and acutal values.
        /// </summary>
        private void UpdateProperties() 
        {

            CalraLor.ConfigValues currentConfig=getConfigurablesMatchingCurrentVersion();

            if (!getConfigValues(currentConfig))
            {
                return;
            }

            // The grid is detached here and re-attached to the new collection in UpdateGUI.
            propertyGrid.SelectedObject = null;
            properties = new CustomProperties();

            int i = 0;

            // Walks the config list in order with i advancing alongside, so configValues must hold
            // one entry per item, as getConfigValues has checked.
            foreach (CalraLor.ConfigValue raw in currentConfig)
            {
                // The category defaults to the first character of the key and becomes the first
                // two characters when they parse as an integer, e.g. "7e_tank…" gives "7" and
                // "11a_sms_tel_0a" gives "11".
                string category = raw.ConfigText.Substring(0,1);
                string name;

                // Keys in categories 11 and 12 are looked up as they stand; all others use the key
                // with a _desc_title suffix.
                if (raw.ConfigText.StartsWith("11") || raw.ConfigText.StartsWith("12"))
                {
                    name = WHConfig.Instance.GetString(raw.ConfigText);
                }
                else
                {
                    name = WHConfig.Instance.GetString(raw.ConfigText + "_desc_title");
                }

                if (int.TryParse(raw.ConfigText.Substring(0, 2), out _))
                {
                    category = raw.ConfigText.Substring(0, 2);
                }

                // The caption comes from the resource ptCategory plus the category; if the lookup
                // hands back the key itself, it is treated as missing and the caption is left
                // blank.
                string categoryName = "ptCategory" + category;
                string resource = Properties.Resources.ResourceManager.GetString(categoryName);
                if (resource == categoryName)
                {
                    resource = "";
                }

                // The last argument decides whether the grid shows the row; hidden parameters
                // still take their slot, so indexes stay aligned with configValues.
                properties.Add(new CustomProperty(name, configValues[i++], raw, resource, checkVisibilityOfValue(raw)));
            }

            UpdateGUI();
        }

        /// <summary>
        /// Returns whether to display the given value in the property grid.
        /// Values edited on other tabs and calibration values are hidden,
        /// as are the values of category 10 when the unit lacks that feature.
        /// </summary>
        /// <param name="value">The value in question</param>
        /// <returns>True if the value is to be shown.</returns>
        private bool checkVisibilityOfValue(CalraLor.ConfigValue value)
       {
            // GetFeatures returns 0 when no connection exists, so category 10 is hidden when
            // offline.
            uint featurelist=TankConnection.Instance.GetFeatures();
            
            //if the "GP2" feature is not present, hide all of these
            if (value.ConfigText.StartsWith("10") &&0==(2 & featurelist) )
            {
                return false;
            }

            // These are prefix matches, so every suffixed variant of each key is hidden; the
            // phone, APN, dial and PIN parts are edited through this window's string properties
            // instead.
            if (     value.ConfigText.StartsWith("11a_sms_tel") 
                  || value.ConfigText.StartsWith("12a_gprs_apn") 
                  || value.ConfigText.StartsWith("12b_gprs_dial") 
                  || value.ConfigText.StartsWith("12c_gprs_pin") 
                  || value.ConfigText.StartsWith("11a_lcd_contrast") 
                  || value.ConfigText.StartsWith("13a_clean_no") 
                  || value.ConfigText.StartsWith("7e_tank_temp_calibration_cold") 
                  || value.ConfigText.StartsWith("7e_tank_temp_calibration_cold_delta") 
                  || value.ConfigText.StartsWith("7f_tank_temp_calibration_hot") 
                  || value.ConfigText.StartsWith("7f_tank_temp_calibration_hot_delta") 
                  || value.ConfigText.StartsWith("7g_tank_cond_calibration_low") 
                  || value.ConfigText.StartsWith("7g_tank_cond_calibration_low_delta") 
                  || value.ConfigText.StartsWith("7h_tank_cond_calibration_high")
                  || value.ConfigText.StartsWith("7h_tank_cond_calibration_high_delta")

                ) 
            {
                return false;
            }

            return true;
        }

        private void UpdateGUI() {
            // Reassigning SelectedObject makes the grid show the rebuilt collection, and the
            // notifications then refresh the string properties read from it.
            propertyGrid.SelectedObject = properties;
            NotifyPropertyChanged("PhoneNumber1");
            NotifyPropertyChanged("PhoneNumber2");
            NotifyPropertyChanged("PhoneNumber3");
            NotifyPropertyChanged("PhoneNumber4");
            NotifyPropertyChanged("PhoneNumber5");
            NotifyPropertyChanged("DialNumber");
            NotifyPropertyChanged("APN");
            NotifyPropertyChanged("PIN");
        }

        /// <summary>
        /// Completion callback given to DownloadParameters. For a parameter write, it reads the
        /// values the connection now holds and compares them with the array sent, showing an error
        /// on any length or value difference, then rebuilds the grid. It returns true for every
        /// request kind, so TankConnection clears its pending handler and closes the progress
        /// window.
        /// </summary>
        private bool ResultHandler(WinGraphConnection.NetworkResult result) {
            if (result.request == WinGraphConnection.NetworkRequest.REQUEST_SET_PARAMS)
            {
                int[] newValues;
                TankConnection.Instance.GetConfigValues(out newValues);
                bool changed = false;
                if (newValues.Length != configValues.Length)
                {
                    changed = true;
                }
                else
                {
                    // Every index is checked; one difference is enough to report.
                    for (int i = 0; i < newValues.Length; i++)
                    {
                        if (configValues[i] != newValues[i])
                        {
                            changed = true;
                        }
                    }
                }

                if (changed)
                {
                    ErrorBox.Show(WinGraph.Properties.Resources.etSomeParametersDiffer);
                }

                configValues = newValues;
                // UpdateProperties calls getConfigValues again, which reloads configValues from
                // the connection.
                UpdateProperties();
            }
            return true;
        }

        /// <summary>
        /// Copies every property value, shown or hidden, into configValues by position, then starts
        /// the download with ResultHandler as callback. DownloadParameters blocks in a modal
        /// progress window, so HasUnsavedChanges is cleared only after that window closes, or at
        /// once when CheckConnection refuses.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (CustomProperty p in properties)
            {
                Object o = p.Value;
                int n;
                // Enum values come out as their underlying number, like plain integers.
                if (o.GetType().IsEnum)
                {
                    n = (int)p.Value;
                }
                else
                {
                    n = (int)o;
                }

                configValues[i++] = n;
            }

            TankConnection.Instance.DownloadParameters(ref configValues, ResultHandler);
            HasUnsavedChanges = false;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reads Property elements until the end tag of the root element. Each one with a Name and
        /// an integer Value is matched against the config list, and the first index whose config
        /// string equals Name receives the value. Unknown names, missing attributes and non-integer
        /// values are skipped without notice.
        /// </summary>
        private void XmlImportWinMaster(XmlTextReader textReader)
        {
            CalraLor.ConfigValues currentConfig = getConfigurablesMatchingCurrentVersion();

            while (textReader.Read())
            {
                // if we reach end element stop processing
                if (textReader.NodeType == XmlNodeType.EndElement &&
                    textReader.Name == "WinMaster")
                {
                    return;
                }

                // Get the startElement's attributes
                if (textReader.NodeType == XmlNodeType.Element &&
                    textReader.Name == "Property")
                {
                    string varname = textReader.GetAttribute("Name");
                    string attr = textReader.GetAttribute("Value");
                    int attrValue;
                    if (varname != null && attr != null)
                    {
                        if (int.TryParse(attr, out attrValue))
                        {
                            // Indexes properties by the position of a freshly built config list,
                            // relying on both being in the order UpdateProperties used.
                            for (int i = 0; i < properties.Count; i++)
                            {
                                if (varname == currentConfig.GetConfigString((byte)i))
                                {
                                    properties[i].Value = attrValue;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            if (importDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                XmlTextReader textReader = new XmlTextReader(importDialog.FileName);
                // With no resolver, external resources referenced by the file are not fetched.
                textReader.XmlResolver = null;
                try
                {
                    // Elements with any other name are ignored; several matching root elements
                    // would each be imported in turn.
                    while (textReader.Read())
                    {
                        // Only detect start elements.
                        if (textReader.NodeType == XmlNodeType.Element)
                        {
                            if (textReader.Name == "WinMaster")
                            {
                                XmlImportWinMaster(textReader);
                            }
                        }
                    }
                }
                catch (XmlException ex)
                {
                    // Values read before the fault stay applied.
                    ErrorBox.Show(ex.Message);
                }
                finally
                {
                    textReader.Close();
                }
            }
            // Runs whether or not a file was chosen; UpdateGUI refreshes the string properties
            // from the imported values.
            HasUnsavedChanges = true;
            UpdateGUI();
        }

        /// <summary>
        /// Writes one Property element per parameter in index order, named by its config string,
        /// with its value as an integer; Convert.ToInt32 turns enum values into numbers. The output
        /// is the format XmlImportWinMaster reads.
        /// </summary>
        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            CalraLor.ConfigValues currentConfig = getConfigurablesMatchingCurrentVersion();

            if (exportDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                XmlTextWriter textWriter =
                    new XmlTextWriter(exportDialog.FileName, System.Text.Encoding.Default);

                textWriter.Formatting = Formatting.Indented;

                textWriter.WriteStartDocument();
                textWriter.WriteComment("WinMaster unit settings exported from WinGraph");
                textWriter.WriteStartElement("WinMaster");

                for (int i = 0; i < properties.Count; i++)
                {
                    textWriter.WriteStartElement("Property");
                    textWriter.WriteAttributeString(
                            "Name",
                            currentConfig.GetConfigString((byte)i));
                    textWriter.WriteAttributeString(
                        "Value",
                        Convert.ToInt32(properties[i].Value).ToString()
                    );
                    textWriter.WriteEndElement();
                }

                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
                textWriter.Close();
                
            }
      

        }

        /// <summary>
        /// Decodes four 4-bit digits, most significant first: 0–9 give digits, 11 gives '+', 12
        /// gives '*', 13 gives '#', and any other nibble gives a space. E.g. 0xB123 gives "+123"
        /// and 0x12AA gives "12  ".
        /// </summary>
        private String BCDToString(int bcdValue)
        {
            String number = "";

            for (int i = 3; i >= 0; i--)
            {
                int value = (bcdValue >> (4 * i)) & 0x0F;
                if (value == 11)
                {
                    number += '+';
                }
                else if (value == 12)
                {
                    number += '*';
                }
                else if (value == 13)
                {
                    number += '#';
                }
                else if (value >= 0 && value <= 9)
                {
                    char c = (char)('0' + value);
                    number += c;
                }
                else
                {
                    number += ' ';
                }
            }

            return number;
        }

        /// <summary>
        /// Inverse of BCDToString for the first four characters. Positions past the end of the text
        /// and unknown characters become nibble 10, which decodes back to a space, e.g. "12" packs
        /// to 0x12AA; characters after the fourth are ignored.
        /// </summary>
        private int StringToBCD(String number)
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int digit = 10;
                if (i < number.Length)
                {
                    char numberChar = number[i];
                    if (numberChar == '+')
                    {
                        digit = 11;
                    }
                    else if (numberChar == '*')
                    {
                        digit = 12;
                    }
                    else if (numberChar == '#')
                    {
                        digit = 13;
                    }
                    else if (numberChar >= '0' && numberChar <= '9')
                    {
                        digit = numberChar - '0';
                    }
                    else
                    {
                        digit = 10;
                    }
                    
                }
                // Shift binds tighter than |, so each digit lands in its own nibble, from bits
                // 12–15 for i = 0 down to bits 0–3 for i = 3.
                value = value | digit << ((3 - i) * 4);
            }
            return value;
        }

        /// <summary>
        /// Joins the four parameters with suffixes a to d into up to 16 characters and trims blanks
        /// at both ends. Returns an empty string when properties is not built yet or any part is
        /// missing; blanks inside the number stay as spaces.
        /// </summary>
        private String GetPhoneNumber(String property)
        {
            String number = "";
            if (properties != null)
            {
                CustomProperty p_a = properties.GetProperty(property + "a");
                CustomProperty p_b = properties.GetProperty(property + "b");
                CustomProperty p_c = properties.GetProperty(property + "c");
                CustomProperty p_d = properties.GetProperty(property + "d");
                
                if(p_a != null && p_b != null && p_c != null && p_d != null)
                {
                    number += BCDToString((int)p_a.Value);
                    number += BCDToString((int)p_b.Value);
                    number += BCDToString((int)p_c.Value);
                    number += BCDToString((int)p_d.Value);
                }
            }
            return number.Trim();
        }

        /// <summary>
        /// Splits the text into four 4-character slices for the a to d parameters; the Min/Max
        /// arithmetic keeps each slice inside the string, so short input gives shorter or empty
        /// slices. E.g. "+1234567890" gives "+123", "4567", "890" and "", and the empty slice packs
        /// to 0xAAAA. Characters after the sixteenth are dropped.
        /// </summary>
        private void SetPhoneNumber(String property, String value)
        {
            if (properties != null)
            {
                CustomProperty p_a = properties.GetProperty(property + "a");
                CustomProperty p_b = properties.GetProperty(property + "b");
                CustomProperty p_c = properties.GetProperty(property + "c");
                CustomProperty p_d = properties.GetProperty(property + "d");
                if (p_a != null && p_b != null && p_c != null && p_d != null)
                {
                    String a = value.Substring(0, Math.Min(4, Math.Max(0,value.Length)));
                    String b = value.Substring(Math.Min(4,value.Length), Math.Min(4, Math.Max(0, value.Length-4)));
                    String c = value.Substring(Math.Min(8,value.Length), Math.Min(4, Math.Max(0, value.Length - 8)));
                    String d = value.Substring(Math.Min(12,value.Length), Math.Min(4, Math.Max(0, value.Length - 12)));

                    p_a.Value = StringToBCD(a);
                    p_b.Value = StringToBCD(b);
                    p_c.Value = StringToBCD(c);
                    p_d.Value = StringToBCD(d);

                    HasUnsavedChanges = true;
                }
            }

        }

        /// <summary>
        /// Reads each parameter from propertyName+startSuffix to propertyName+endSuffix inclusive
        /// and unpacks four characters from it, high byte first, skipping zero bytes. Missing
        /// parameters are skipped, and the joined text is trimmed.
        /// </summary>
        private String GetString(String propertyName, Char startSuffix, Char endSuffix)
        {
            String str = "";
            if (properties != null)
            {
                for (Char c = startSuffix; c <= endSuffix; c++)
                {
                    CustomProperty p = properties.GetProperty(propertyName + c);
                    if (p != null)
                    {
                        Char s;
                        s = (Char)(((int)p.Value >> 24) & 0xFF); 
                        if(s != 0) str += s;
                        s = (Char)(((int)p.Value >> 16) & 0xFF);
                        if(s != 0) str += s;
                        s = (Char)(((int)p.Value >> 8) & 0xFF);
                        if(s != 0) str += s;
                        s = (Char)(((int)p.Value) & 0xFF);
                        if (s != 0) str += s;
                    }
                }
            }
            return str.Trim();
        }

        /// <summary>
        /// Inverse of GetString: packs the text four characters per parameter, high byte first, and
        /// fills unused slots with zero. E.g. "abc" sets the first parameter to 0x61626300 and
        /// every later one to 0, which also clears any longer text stored before.
        /// </summary>
        private void SetString(String propertyName, Char startSuffix, Char endSuffix, String value)
        {
            if (properties != null)
            {
                int valuePos = 0;

                for (Char c = startSuffix; c <= endSuffix; c++)
                {
                    CustomProperty p = properties.GetProperty(propertyName + c);
                    if (p != null)
                    {
                        int parameterValue = 0;
                        
                        if (valuePos < value.Length) { parameterValue |= value[valuePos++] << 24;}
                        if (valuePos < value.Length) { parameterValue |= value[valuePos++] << 16;}
                        if (valuePos < value.Length) { parameterValue |= value[valuePos++] << 8;}
                        if (valuePos < value.Length) { parameterValue |= value[valuePos++]; }
                        
                        p.Value = parameterValue;
                        HasUnsavedChanges = true;
                    }
                }
            }

        }
    }
}
