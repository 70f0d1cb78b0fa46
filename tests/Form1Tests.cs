/*
 * Tests Form1 by writing a configuration file, running UI steps inside a new AppDomain that uses
 * that file as its own configuration, and comparing what the steps reported. Run creates the
 * domain, executes the steps through DoCallBack, fetches the array that Report stored under
 * "seen", and unloads the domain. Start, Read and Keys drive the form through its named controls.
 * Saved reads the stored position and size back from the file. Every test shares ConfigFile and
 * writes or copies it before running.
 */
namespace AppSettings_CS.Tests
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using Xunit;

    // Each test writes the .config beside the AppSettings_CS.exe that Form1 is loaded from, and runs
    // Form1 in an AppDomain that reads that file, as the program reads its own.
    public class Form1Tests
    {
        /// <summary>
        /// Run passes this path as ConfigurationFile, so the new domain treats it as the
        /// application's configuration.
        /// </summary>
        static readonly string ConfigFile = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "AppSettings_CS.exe.config" );

        const string TwoKeys = "<configuration><appSettings><add key=\"First\" value=\"one\"/><add key=\"Second\" value=\"two\"/></appSettings></configuration>";

        [Fact]
        public void ListsTheKeysAndReadsTheChosenOne()
        {
            File.WriteAllText( ConfigFile, TwoKeys );
            string[] seen = Run( () =>
            {
                Form1 form = Start();
                ComboBox list = (ComboBox) form.Controls["SettingList"];
                // The prefix records that the first key is already selected (index 0) and that
                // reading it gives "one" before any change.
                string first = list.SelectedIndex + ":" + Read( form );
                list.SelectedIndex = 1;
                Report( Keys( form ), first, Read( form ) );
                form.Close();
            } );
            // The order follows Report's arguments: the key list, then the first read, then the
            // read after choosing index 1.
            Assert.Equal( new string[] { "First,Second", "0:one", "two" }, seen );
        }

        [Fact]
        public void SavesPlaceAndSizeOnClosingAndRestoresThemAtTheNextStart()
        {
            File.WriteAllText( ConfigFile, TwoKeys );
            Run( () =>
            {
                Form1 form = Start();
                form.Location = new Point( 120, 80 );
                form.Size = new Size( 300, 150 );
                form.Close();
            } );
            // Closing wrote both entries, and Saved returns them in the order they appear in the
            // file.
            Assert.Equal( "120,80 300,150", Saved() );

            // A fresh domain reads the file the previous one saved, so this checks that the values
            // survive a restart.
            string[] seen = Run( () =>
            {
                Form1 form = Start();
                Report( form.Location, form.Size, Keys( form ) );
                form.Close();
            } );
            Assert.Equal( new string[] { new Point( 120, 80 ).ToString(), new Size( 300, 150 ).ToString(), "First,Second,LastLeftTopPosition,LastSize" }, seen );
            // Getting the same two values after a second close shows the entries were updated in
            // place; a duplicated entry would add a third value.
            Assert.Equal( "120,80 300,150", Saved() );
        }

        [Fact]
        public void WithoutTheKeysTheSectionOrTheFileNothingIsAppliedOrSaved()
        {
            const string config = "<configuration></configuration>";
            File.WriteAllText( ConfigFile, config );
            string[] seen = Run( () =>
            {
                Form1 form = new Form1();
                // Placed by hand, so that its own place and size are known before Load.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point( 33, 44 );
                form.AutoScale = false;
                Size size = form.Size;
                form.Show();
                // Comparing against the size taken before Show checks that Load applied no saved
                // size.
                Report( form.Location, form.Size == size, Keys( form ) );
                form.Close();
            } );
            Assert.Equal( new string[] { new Point( 33, 44 ).ToString(), "True", "" }, seen );
            // The file is unchanged, so closing saved nothing when the appSettings section was
            // absent.
            Assert.Equal( config, File.ReadAllText( ConfigFile ) );

            File.Delete( ConfigFile );
            // With the file deleted, a full start and close must not create it.
            Run( () => Start().Close() );
            Assert.False( File.Exists( ConfigFile ) );
        }

        [Fact]
        public void CustomSectionGivesSettingValueBySettingKey()
        {
            // The section's entries use SettingKey and SettingValue attributes, which the
            // registered handler type must map to names and values.
            File.WriteAllText( ConfigFile, "<configuration><configSections><section name=\"customSettings\" type=\"AppSettings_CS.CustomNameValueSectionHandler, AppSettings_CS\"/></configSections>"
                + "<customSettings><add SettingKey=\"Colour\" SettingValue=\"blue\"/><add SettingKey=\"Shape\" SettingValue=\"round\"/></customSettings></configuration>" );
            string[] seen = Run( () =>
            {
                NameValueCollection section = (NameValueCollection) System.Configuration.ConfigurationSettings.GetConfig( "customSettings" );
                Report( section["Colour"], section["Shape"] );
            } );
            Assert.Equal( new string[] { "blue", "round" }, seen );
        }

        [Fact]
        public void ShippedConfigListsItsExampleAndRegistersTheCustomSection()
        {
            File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Shipped.config" ), ConfigFile, true );
            string[] seen = Run( () =>
            {
                Form1 form = Start();
                NameValueCollection section = (NameValueCollection) System.Configuration.ConfigurationSettings.GetConfig( "customSettings" );
                Report( Keys( form ), Read( form ), section["Greeting"] );
                form.Close();
            } );
            Assert.Equal( new string[] { "Greeting", "Hello from appSettings", "Hello from customSettings" }, seen );
            // Two values means closing left exactly one LastLeftTopPosition entry and one LastSize
            // entry.
            Assert.Equal( 2, Saved().Split( ' ' ).Length );
        }

        static string[] Run( CrossAppDomainDelegate steps )
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = ConfigFile;
            AppDomain domain = AppDomain.CreateDomain( "AppSettings_CS", null, setup );
            try
            {
                // DoCallBack runs the steps synchronously in the new domain.
                domain.DoCallBack( steps );
                // The result is null if the steps never called Report.
                return (string[]) domain.GetData( "seen" );
            }
            finally
            {
                // Unloading in finally discards the domain even when the steps throw, so the next
                // Run rereads the file.
                AppDomain.Unload( domain );
            }
        }

        static void Report( params object[] values )
        {
            // This runs inside the steps' domain, and a later call replaces the earlier array.
            AppDomain.CurrentDomain.SetData( "seen", Array.ConvertAll( values, v => v.ToString() ) );
        }

        static Form1 Start()
        {
            Form1 form = new Form1();
            // Showing the form runs its Load handler, where it reads its settings.
            form.Show();
            return form;
        }

        static string Read( Form1 form )
        {
            ((Button) form.Controls["btnRead"]).PerformClick();
            return form.Controls["Result"].Text;
        }

        static string Keys( Form1 form )
        {
            // The items are joined in list order, so an empty list gives "".
            return string.Join( ",", ((ComboBox) form.Controls["SettingList"]).Items.Cast<object>() );
        }

        // The saved values of LastLeftTopPosition and LastSize, each entry once.
        static string Saved()
        {
            XmlDocument dom = new XmlDocument();
            dom.Load( ConfigFile );
            // The XPath picks the value attribute of either key, in document order.
            return string.Join( " ", dom.SelectNodes( "configuration/appSettings/add[@key='LastLeftTopPosition' or @key='LastSize']/@value" ).Cast<XmlNode>().Select( n => n.Value ) );
        }
    }
}
