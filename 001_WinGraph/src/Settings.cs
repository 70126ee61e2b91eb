using System;
using System.Collections.Generic;
using System.Linq;

namespace WinGraph
{
    public sealed class Settings
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static Settings Instance { get { return instance; } }
        /// <summary>
        /// The instance is built on first use of the class; the constructor only sets defaults, and
        /// stored values are read only when Load is called.
        /// </summary>
        private static readonly Settings instance = new Settings();

        /// <summary>
        /// Language names indexed by CultureInfo name.
        /// </summary>
        private Dictionary<string, string> languages;

        /// <summary>
        /// Unit for temperature calculations.
        /// </summary>
        private Temperature tempUnit;
        public Temperature TemperatureUnit { get { return tempUnit; } }

        /// <summary>
        /// Unit for conductivity calculations.
        /// </summary>
        private Conductivity conductivityUnit;
        public Conductivity ConductivityUnit { get { return conductivityUnit; } }

        /// <summary>
        /// Unit for time calculations.
        /// </summary>
        private DurationTime timeUnit;
        public DurationTime TimeUnit { get { return timeUnit; } }

        /// <summary>
        /// Available languages.
        /// </summary>
        public Dictionary<string, string> Languages { get { return languages; } }

        /// <summary>
        /// Show temperature?
        /// </summary>
        public bool ShowTemp
        {
            get { return Properties.Settings.Default.ShowTemp; }
            set { Properties.Settings.Default.ShowTemp = value; }
        }

        /// <summary>
        /// Show volume?
        /// </summary>
        public bool ShowVolume
        {
            get { return Properties.Settings.Default.ShowVolume; }
            set { Properties.Settings.Default.ShowVolume = value; }
        }

        /// <summary>
        /// Show alarms?
        /// </summary>
        public bool ShowAlarms
        {
            get { return Properties.Settings.Default.ShowAlarms; }
            set { Properties.Settings.Default.ShowAlarms = value; }
        }

        /// <summary>
        /// The directory of the tank files.
        /// </summary>
        public String TankPath
        {
            get { return Properties.Settings.Default.TankPath; }
            set {
                // A path that does not exist is ignored without any message, so TankPath only
                // takes directories that existed when they were set.
                if (System.IO.Directory.Exists(value))
                {
                    Properties.Settings.Default.TankPath = value;
                }
            }
        }

        /// <summary>
        /// The language setting.
        /// </summary>
        public string Language
        {
            get { return Properties.Settings.Default.Language; }
            set
            {
                string culture = value;
                // An unknown or empty culture name falls back to languages.Keys.First(), the first
                // language added in the constructor.
                if (!languages.ContainsKey(culture))
                {
                    culture = languages.Keys.First(); // Default language.
                }


                Properties.Settings.Default.Language = culture;
                // Only resources looked up after this point use the new culture; text already on
                // screen keeps its language.
                Properties.Resources.Culture = new System.Globalization.CultureInfo(culture);
            }
        }

        /// <summary>
        /// Sets the temperature unit display to celsius.
        /// </summary>
        public void SetCelsius()
        {
            tempUnit.SetCelsius();
            // The stored flag is true for Celsius and false for Fahrenheit, and Load reads it the
            // same way.
            Properties.Settings.Default.TemperatureUnit = true;
        }

        /// <summary>
        /// Sets the temperature unit display to fahrenheit.
        /// </summary>
        public void SetFahrenheit()
        {
            tempUnit.SetFahrenheit();
            Properties.Settings.Default.TemperatureUnit = false;
        }

        /// <summary>
        /// Private singleton constructor.
        /// </summary>
        private Settings()
        {
            // The unit starts as Celsius; Load switches to Fahrenheit only when the stored flag is
            // false.
            tempUnit = new Temperature(true);
            conductivityUnit = new Conductivity();
            timeUnit = new DurationTime();
            languages = new Dictionary<string, string>();
            // The order of these adds sets the fallback language used by the Language setter.
            languages.Add("en-US", "English");
            languages.Add("sv-SE", "Svenska");
        }

        /// <summary>
        /// Call to load the settings from disk.
        /// </summary>
        public void Load()
        {
            // Initialize the tank path to default, if necessary.
            string tankPath = Properties.Settings.Default.TankPath;
            // The default is the Personal folder plus the assembly file name without its
            // extension, e.g. "MyApp.exe" gives "<Personal>\MyApp".
            if (!System.IO.Directory.Exists(tankPath))
            {
                string applicationName = System.IO.Path.GetFileNameWithoutExtension(
                    System.Reflection.Assembly.GetExecutingAssembly().Location);

                tankPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + applicationName;
                if (!System.IO.Directory.Exists(tankPath))
                {
                    System.IO.Directory.CreateDirectory(tankPath);
                }

                Properties.Settings.Default.TankPath = tankPath;
            }
            
            // Going through the setter checks the stored culture against the known languages and
            // also sets Resources.Culture.
            Language = Properties.Settings.Default.Language;
            if (!Properties.Settings.Default.TemperatureUnit)
            {
                SetFahrenheit();
            }
            // Zero is taken to mean the port was never set, so it gets the default port.
            if (Properties.Settings.Default.TcpPort == 0)
            {
                Properties.Settings.Default.TcpPort = CalraLor.NetworkProtocol.defaultport;
            }

            // Write it back to disk, just in case.
            Save();
        }

        /// <summary>
        /// Call to save the settings to disk.
        /// </summary>
        public void Save()
        {
            Properties.Settings.Default.Save();
        }
    }
}
