/*
 * Loads eight integer colour values from an XML file under the current working directory and
 * exposes them as a ColorConfiguration. The constructor loads the document, creates a
 * configuration that starts from built-in defaults, then overwrites each colour through GetColor,
 * which finds a color element by its key attribute and converts its value attribute to an int. Any
 * failure inside GetColor becomes a ColorReadingException, and any failure during construction is
 * wrapped again in this namespace's InitializationException, so a reader is either fully populated
 * or never returned.
 */
using System;
using System.Xml;
using System.IO;



namespace CylaLia.ProcessForce.Tools.ColorConfigReader
{
    class ColorConfigReader
    {
        XmlDocument xmlDoc;
        ColorConfiguration colorConfiguration;
        /// <summary>
        /// Relative path joined with Environment.CurrentDirectory, so the file is looked up
        /// relative to the process's working directory at construction time, not the assembly's
        /// location.
        /// </summary>
        private readonly string colorConfigPath = @"UI/Forms/Custom/Location/LocationAvailability/ColorConfig.xml";


        public ColorConfigReader()
        {
            try
            {
                xmlDoc = new XmlDocument();
                // Load throws when the file is missing or is not well-formed XML; the catch below
                // wraps that error.
                xmlDoc.Load(Path.Combine(Environment.CurrentDirectory, colorConfigPath));

                colorConfiguration = new ColorConfiguration();

                // Each line replaces one default; because any failed lookup throws, a reader that
                // finishes construction holds only values read from the file.
                colorConfiguration.CurrentLightColor = GetColor(Keys.CurrentLightColor);
                colorConfiguration.CurrentDarkColor = GetColor(Keys.CurrentDarkColor);
                colorConfiguration.LightColor = GetColor(Keys.LightColor);
                colorConfiguration.DarkColor = GetColor(Keys.DarkColor);
                colorConfiguration.SelectedColor = GetColor(Keys.SelectedColor);
                colorConfiguration.StoringColor = GetColor(Keys.StoringColor);
                colorConfiguration.PickingUpColor = GetColor(Keys.PickingUpColor);
                colorConfiguration.BothEnabledColor = GetColor(Keys.BothEnabledColor);
            }
            catch(Exception ex)
            {
                // The inner exception is either the load error or a ColorReadingException from
                // GetColor, whose own inner exception holds the cause.
                throw new InitializationException("Initialization failed.", ex);
            }

        }

        /// <summary>
        /// Returns the int in the value attribute of the first color element whose key attribute
        /// equals key.
        /// </summary>
        private int GetColor(string key)
        {
            try
            {
                if(String.IsNullOrEmpty(key))
                {
                    throw new Exception("Invalid color key.");
                }

                // The key is placed into the XPath literal as is; for currentLight the expression
                // becomes //configuration//colors//color[@key='currentLight'], and the double
                // slashes match descendants at any depth.
                string xPath = string.Format(@"//configuration//colors//color[@key='{0}']", key);

                // SelectSingleNode returns null when nothing matches, so reading Attributes then
                // throws; a missing value attribute also throws through .Value, and both cases end
                // in the catch below.
                XmlNode node = this.xmlDoc.SelectSingleNode(xPath);

                if (String.IsNullOrEmpty(node.Attributes[@"value"].Value))
                {
                    throw new Exception("Invalid color value.");
                }
                
                // Parsed as a decimal integer, so "250" gives 250; hex text or a number outside
                // Int32 range throws FormatException or OverflowException.
                return Convert.ToInt32(node.Attributes[@"value"].Value);
            }
            catch(Exception ex)
            {
                // Every failure, including the explicit checks above, is rethrown with the
                // original as its inner exception.
                throw new ColorReadingException("The color value could not be read.", ex);
            }
        }

        public ColorConfiguration ColorConfiguration {
            set { colorConfiguration = value; }
            get { return colorConfiguration; }
        }

        /// <summary>
        /// Key attribute values looked up in the XML, one for each colour property.
        /// </summary>
        class Keys
        {
            public const string CurrentLightColor = "currentLight";
            public const string CurrentDarkColor = "currentDark";
            public const string LightColor = "light";
            public const string DarkColor = "dark";
            public const string SelectedColor = "selected";
            public const string StoringColor = "storing";
            public const string PickingUpColor = "pickingUp";
            public const string BothEnabledColor = "bothEnabled";
        }
    }

    /// <summary>
    /// Plain holder of eight colour ints with no validation, so any int is accepted.
    /// </summary>
    class ColorConfiguration
    {

        private int currentLightColor;
        private int currentDarkColor;
        private int lightColor;
        private int darkColor;
        private int selectedColor;
        private int storingColor;
        private int pickingUpColor;
        private int bothEnabledColor;

        public ColorConfiguration()
        {
            currentLightColor = Defaults.CurrentLightColor;
            currentDarkColor = Defaults.CurrentDarkColor;
            lightColor = Defaults.LightColor;
            darkColor = Defaults.DarkColor;
            selectedColor = Defaults.SelectedColor;
            storingColor = Defaults.StoringColor;
            pickingUpColor = Defaults.PickingUpColor;
            bothEnabledColor = Defaults.BothEnabledColor;
        }

        /// <summary>
        /// All parameters are ints in field order, so swapped arguments still compile.
        /// </summary>
        public ColorConfiguration(int currentLightColor,
            int currentDarkColor,
            int lightColor,
            int darkColor,
            int selectedColor,
            int storingColor,
            int pickingUpColor,
            int bothEnabledColor)
        {
            this.currentLightColor = currentLightColor;
            this.currentDarkColor = currentDarkColor;
            this.lightColor = lightColor;
            this.darkColor = darkColor;
            this.selectedColor = selectedColor;
            this.storingColor = storingColor;
            this.pickingUpColor = pickingUpColor;
            this.bothEnabledColor = bothEnabledColor;
        }

        public int CurrentLightColor
        {
            set { currentLightColor = value; }
            get { return currentLightColor; }
        }

        public int CurrentDarkColor
        {
            set { currentDarkColor = value; }
            get { return currentDarkColor; }
        }

        public int LightColor
        {
            set { lightColor = value; }
            get { return lightColor; }
        }

        public int DarkColor
        {
            set { darkColor = value; }
            get { return darkColor; }
        }

        public int SelectedColor
        {
            set { selectedColor = value; }
            get { return selectedColor; }
        }

        public int StoringColor
        {
            set { storingColor = value; }
            get { return storingColor; }
        }

        public int PickingUpColor
        {
            set { pickingUpColor = value; }
            get { return pickingUpColor; }
        }

        public int BothEnabledColor
        {
            set { bothEnabledColor = value; }
            get { return bothEnabledColor; }
        }

        /// <summary>
        /// Fallback values used by the parameterless constructor.
        /// </summary>
        internal class Defaults
        {
            public const int CurrentLightColor = 13434879;
            public const int CurrentDarkColor = 12447989;
            public const int LightColor = 16446703;
            public const int DarkColor = 15918553;
            public const int SelectedColor = 10018302;
            public const int StoringColor = 14803440;
            public const int PickingUpColor = 9829119;
            public const int BothEnabledColor = 10482911;
        }

    }

    class ColorReadingException : ApplicationException
    {
        public ColorReadingException(string message, Exception ex) : base(message, ex)
        { }
    }

    /// <summary>
    /// Unlike the CalendarManager namespace's InitializationException, this one carries no
    /// DataTable.
    /// </summary>
    class InitializationException : ApplicationException
    {
        public InitializationException(string message, Exception ex) : base(message, ex)
        { }
    }

}
