/*
 * A window that restores its last position and size from appSettings when it loads, lists every
 * appSettings key in a drop-down, and shows the chosen key's value when the button is clicked.
 * Reading goes through ConfigurationSettings.AppSettings. On closing, the form's bounds are
 * written back into the executable's .config file by editing its XML directly.
 * ReadAndApplySettings reads that file on the next start, so both settings are stored as "a,b"
 * pairs of integers.
 */
namespace AppSettings_CS
{
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System;
    
    public class Form1 : System.Windows.Forms.Form
    {
		private System.Windows.Forms.Label Result;
		private System.Windows.Forms.ComboBox SettingList;
		private System.Windows.Forms.Button btnRead;
        
        private void InitializeComponent()
        {
			this.btnRead = new System.Windows.Forms.Button();
			this.Result = new System.Windows.Forms.Label();
			this.SettingList = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnRead
			// 
			this.btnRead.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnRead.Location = new System.Drawing.Point(102, 63);
			this.btnRead.Name = "btnRead";
			this.btnRead.Size = new System.Drawing.Size(104, 24);
			this.btnRead.TabIndex = 0;
			this.btnRead.Text = "Read...";
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// Result
			// 
			this.Result.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Result.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.Result.Location = new System.Drawing.Point(8, 40);
			this.Result.Name = "Result";
			this.Result.Size = new System.Drawing.Size(198, 16);
			this.Result.TabIndex = 2;
			this.Result.Click += new System.EventHandler(this.Result_Click);
			// 
			// SettingList
			// 
			this.SettingList.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.SettingList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SettingList.Location = new System.Drawing.Point(8, 8);
			this.SettingList.Name = "SettingList";
			this.SettingList.Size = new System.Drawing.Size(198, 21);
			this.SettingList.TabIndex = 3;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 93);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.SettingList,
																		  this.Result,
																		  this.btnRead});
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(224, 120);
			this.Name = "Form1";
			this.Text = "AppSettings Tester";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
		}

		public Form1()
		{
			InitializeComponent();
		}
		
		[STAThread]
        private static void Main() 
        {
          System.Windows.Forms.Application.Run(new Form1());
        }
        
        
		/// <summary>
		/// Settings are applied before the list is filled. The first key is selected only when at
		/// least one exists, so the Read button has a key to look up.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			ReadAndApplySettings();
			
			foreach ( string key in System.Configuration.ConfigurationSettings.AppSettings )
				SettingList.Items.Add( key );
			
			if (SettingList.Items.Count > 0)
				SettingList.SelectedIndex = 0;
		}

		/// <summary>
		/// A missing key leaves that property at its designer default. A present value is split at
		/// commas and its first two parts are parsed: for example, "100,50" gives x=100 and y=50.
		/// </summary>
		private void ReadAndApplySettings()
		{
			// Read last position from AppSettings  
			string TopLeft = System.Configuration.ConfigurationSettings.AppSettings["LastLeftTopPosition"];
			string ts = System.Configuration.ConfigurationSettings.AppSettings["LastSize"];

			string[] sa;

			// If position exists, then move the form
			if (TopLeft !=null)
			{
				sa = TopLeft.Split(',');
				int x=System.Convert.ToInt32(sa[0]);
				int y=System.Convert.ToInt32(sa[1]);

				this.Location = new System.Drawing.Point(x,y);
			}

			// If size exists, then size the form
			if (ts != null)
			{
				sa = ts.Split(',');
				int w=System.Convert.ToInt32(sa[0]);
				int h=System.Convert.ToInt32(sa[1]);

				this.Size = new System.Drawing.Size(w,h);
			}
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The path is the running assembly's file plus ".config": for example, App.exe maps to
			// App.exe.config.
			string fn = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";
			// Without the file there is nothing to save into.
			if (!System.IO.File.Exists( fn ))
				return;
			System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
			dom.XmlResolver = null;
			dom.Load( fn );

			// find the parent node. No parent, no go.
			string XPath = "configuration/appSettings";
			System.Xml.XmlElement parentNode = (System.Xml.XmlElement) dom.SelectSingleNode( XPath );
			if  (parentNode == null)
				return;

			// A minimized window's own place and size are not the ones to restore: save its normal bounds.
			System.Drawing.Rectangle bounds = (this.WindowState == FormWindowState.Normal) ? this.Bounds : this.RestoreBounds;

			// save last position
			XPath = "configuration/appSettings/add[@key='LastLeftTopPosition']";
			System.Xml.XmlNodeList chNodes = dom.SelectNodes( XPath );
			System.Xml.XmlElement chNode;
			// The first matching add element is reused. Otherwise a new one with this key and an
			// empty value attribute is appended under appSettings, so the assignment below always
			// has a value attribute to set.
			if (chNodes.Count > 0)
				chNode = (System.Xml.XmlElement) chNodes[0];
			else
			{
				chNode = dom.CreateElement("add");
				System.Xml.XmlAttribute attr = dom.CreateAttribute("key");
				attr.Value = "LastLeftTopPosition";
				chNode.Attributes.SetNamedItem( attr );
				attr = dom.CreateAttribute("value");
				chNode.Attributes.SetNamedItem( attr );
				parentNode.AppendChild(chNode);
			}
			// For example, Left 120 and Top 80 are stored as "120,80", the form
			// ReadAndApplySettings splits.
			chNode.Attributes["value"].Value = string.Format("{0},{1}",bounds.Left,bounds.Top);

			// save last size
			XPath = "configuration/appSettings/add[@key='LastSize']";
			chNodes = dom.SelectNodes( XPath );
			if (chNodes.Count > 0)
				chNode = (System.Xml.XmlElement) chNodes[0];
			else
			{
				chNode = dom.CreateElement("add");
				System.Xml.XmlAttribute attr = dom.CreateAttribute("key");
				attr.Value = "LastSize";
				chNode.Attributes.SetNamedItem( attr );
				attr = dom.CreateAttribute("value");
				chNode.Attributes.SetNamedItem( attr );
				parentNode.AppendChild(chNode);
			}
			chNode.Attributes["value"].Value = string.Format("{0},{1}",bounds.Width,bounds.Height);
			
			// The whole document is written back over the same file.
			dom.Save( fn );
		}


		private void btnRead_Click(object sender, System.EventArgs e)
		{
			ReadCurrentValue( SettingList.Text );
		}

		/// <summary>
		/// The indexer gives null for a key that is absent, and that leaves the label blank.
		/// </summary>
		private void ReadCurrentValue(string setting) 
		{
			Result.Text = System.Configuration.ConfigurationSettings.AppSettings[setting];
		}
		
		private void Result_Click(object sender, System.EventArgs e)
		{
			
		}
    }

}
