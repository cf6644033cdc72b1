/*
 * Shows a small settings dialog for the plugin. The constructor loads three boolean settings into
 * the two speed radio buttons and two check boxes. OK writes the current states to tvgemist.xml in
 * the MediaPortal config folder under the section "settings". Both OK and Cancel dispose the form.
 */
namespace MediaPortal.GUI.TVGemist
{
	public class ConfigurationForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Vereiste ontwerpervariabele.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ConfigurationForm()
        {
            InitializeComponent();
            bool broadband = GlobalSettings.getBoolSetting("broadband", true);
            this.drmBox.Checked = GlobalSettings.getBoolSetting("rtlHideDrm", false);
            this.rtlHiBpsBox.Checked = GlobalSettings.getBoolSetting("rtlHiBps", true);
            // The two radio buttons always get opposite values, so exactly one is selected. Only
            // bbBtn's state is saved, so smallband is stored as broadband false.
            this.sbBtn.Checked = !broadband;
            this.bbBtn.Checked = broadband;
        }

		/// <summary>
		/// Ruimt alle gebruikte resources op.
		/// </summary>
		/// <param name="disposing">True als managed resources moeten worden verwijderd; anders false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vensterontwerpfunctiecode

        /// <summary>
        /// Vereiste methode voor ondersteuning van de ontwerper. De inhoud van deze methode 
        /// kan niet gewijzigd worden met de codeeditor.
        /// </summary>
        private void InitializeComponent()
        {
            this.sbBtn = new System.Windows.Forms.RadioButton();
            this.bbBtn = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rtlHiBpsBox = new System.Windows.Forms.CheckBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.Speed = new System.Windows.Forms.TabPage();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.drmBox = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.Speed.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // sbBtn
            // 
            this.sbBtn.AutoSize = true;
            this.sbBtn.Location = new System.Drawing.Point(6, 16);
            this.sbBtn.Name = "sbBtn";
            this.sbBtn.Size = new System.Drawing.Size(148, 17);
            this.sbBtn.TabIndex = 0;
            this.sbBtn.TabStop = true;
            this.sbBtn.Text = "Smallband (about 300bps)";
            this.sbBtn.UseVisualStyleBackColor = true;
            // 
            // bbBtn
            // 
            this.bbBtn.AutoSize = true;
            this.bbBtn.Location = new System.Drawing.Point(6, 39);
            this.bbBtn.Name = "bbBtn";
            this.bbBtn.Size = new System.Drawing.Size(151, 17);
            this.bbBtn.TabIndex = 1;
            this.bbBtn.TabStop = true;
            this.bbBtn.Text = "Broadband (about 800bps)";
            this.bbBtn.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rtlHiBpsBox);
            this.groupBox1.Controls.Add(this.bbBtn);
            this.groupBox1.Controls.Add(this.sbBtn);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(263, 91);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Default Speed";
            // 
            // rtlHiBpsBox
            // 
            this.rtlHiBpsBox.AutoSize = true;
            this.rtlHiBpsBox.Location = new System.Drawing.Point(6, 62);
            this.rtlHiBpsBox.Name = "rtlHiBpsBox";
            this.rtlHiBpsBox.Size = new System.Drawing.Size(240, 17);
            this.rtlHiBpsBox.TabIndex = 2;
            this.rtlHiBpsBox.Text = "Play RTL series/films at 1500bps (if available)";
            this.rtlHiBpsBox.UseVisualStyleBackColor = true;
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(12, 147);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 3;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(93, 147);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 4;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.AccessibleName = "";
            this.tabControl1.Controls.Add(this.Speed);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(283, 129);
            this.tabControl1.TabIndex = 5;
            this.tabControl1.Tag = "";
            // 
            // Speed
            // 
            this.Speed.Controls.Add(this.groupBox1);
            this.Speed.Location = new System.Drawing.Point(4, 22);
            this.Speed.Name = "Speed";
            this.Speed.Padding = new System.Windows.Forms.Padding(3);
            this.Speed.Size = new System.Drawing.Size(275, 103);
            this.Speed.TabIndex = 0;
            this.Speed.Text = "Speed";
            this.Speed.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(275, 103);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "Other";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.drmBox);
            this.groupBox2.Location = new System.Drawing.Point(6, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(263, 43);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "RTL Gemist";
            // 
            // drmBox
            // 
            this.drmBox.AutoSize = true;
            this.drmBox.Location = new System.Drawing.Point(6, 19);
            this.drmBox.Name = "drmBox";
            this.drmBox.Size = new System.Drawing.Size(124, 17);
            this.drmBox.TabIndex = 0;
            this.drmBox.Text = "Hide DRM emissions";
            this.drmBox.UseVisualStyleBackColor = true;
            // 
            // ConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 182);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Name = "ConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TVGemist Configuration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.Speed.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        private void okBtn_Click(object sender, System.EventArgs e)
        {
            string mpTvGemistFolder = MediaPortal.Configuration.Config.GetFolder(MediaPortal.Configuration.Config.Dir.Config);
			//Save the settings file
			using (MediaPortal.Profile.Settings writer = new MediaPortal.Profile.Settings(mpTvGemistFolder + @"\tvgemist.xml", false))
			{
				// Clear runs before the three writes. The writes reuse the key names the
				// constructor reads, so a renamed key must be changed in both places.
				writer.Clear();
				writer.SetValueAsBool("settings", "broadband", this.bbBtn.Checked);
                writer.SetValueAsBool("settings", "rtlHiBps", this.rtlHiBpsBox.Checked);
                writer.SetValueAsBool("settings", "rtlHideDrm", this.drmBox.Checked);
            }
            // Disposing closes the dialog; by this point the using block has already disposed the
            // writer.
            this.Dispose(true);
        }

        private void cancelBtn_Click(object sender, System.EventArgs e)
        {
            // Cancel closes the dialog without writing anything, so the stored settings keep their
            // earlier values.
            this.Dispose(true);
        }
        #endregion

        private System.Windows.Forms.RadioButton sbBtn;
        private System.Windows.Forms.RadioButton bbBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage Speed;
        private System.Windows.Forms.CheckBox rtlHiBpsBox;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox drmBox;


    }
}
