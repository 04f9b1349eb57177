/*
 * Lets the user build an image file name pattern from three field combos, two separator combos and
 * a file type combo, and shows it as a read-only preview. The constructor takes the dictionary
 * that FileNameTempate.NameConstruct builds from the settings, then selects each stored value in
 * its combo. Every selection handler writes its slot into that shared dictionary and calls
 * RefreshTempateString. That method rebuilds the preview text and turns the OK button on or off.
 * On OK, the dictionary is turned back into the semicolon layout that NameConstruct parses, and
 * the settings are saved.
 */
#define Trace

namespace ImageProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DalviVia.Configuration.WizzForms;

    /// <summary>
    /// Dialog for building the image file name pattern from three field slots, two separator slots
    /// and a file type; it previews the pattern and stores it in the settings on OK.
    /// </summary>
    public class ConstructorNameFiles : Form
    {
        /// <summary>
        /// Holds the dictionary this form edits, and the extension-to-label list that the file type
        /// combo depends on.
        /// </summary>
        FileNameTempate TemplateHandler;

        /// <summary>
        /// Preview text rebuilt by each refresh, with bracketed field names and the displayed
        /// extension. It is not the string written to the settings.
        /// </summary>
        public string TemplateString = string.Empty;

        private const string DefaultTemplate = "";

        public ConstructorNameFiles()
        {
            // Must run first: InitSelectComboBox selects items in the combos created here, and the
            // SelectedIndexChanged handlers are wired here too.
            this.InitializeComponent();
            this.TemplateHandler = new FileNameTempate();
            // NameConstruct returns the handler's own dictionary, so edits made here also change
            // what the handler holds.
            this.TemplateConstructor = this.TemplateHandler.NameConstruct();

            // Runs after TemplateConstructor is assigned, because the handlers it triggers read
            // and write that dictionary.
            this.InitSelectComboBox();
        }

        /// <summary>
        /// Setting SelectedItem raises the SelectedIndexChanged handlers, which write the value
        /// back and rebuild the preview. The Format entry already exists from NameConstruct, so the
        /// preview can be built before the file type combo is set.
        /// </summary>
        private void InitSelectComboBox()
        {
            // The stored value must equal an item string exactly, which is why NameConstruct
            // passes field names through TranslatorFromOld.
            comboBox1.SelectedItem = this.TemplateConstructor[TypeField.Text1];
            comboBox2.SelectedItem = this.TemplateConstructor[TypeField.Separator1];
            comboBox3.SelectedItem = this.TemplateConstructor[TypeField.Text2];
            comboBox4.SelectedItem = this.TemplateConstructor[TypeField.Separator2];
            comboBox5.SelectedItem = this.TemplateConstructor[TypeField.Text3];

            // The type list has to be filled before GetLabel. Until then GetLabel finds no match and
            // no file type gets selected.
            this.TemplateHandler.InitialTransformTypeFile();        

            // Example: TypeSaveFormat ".png" gives the label ".*png". Selecting it runs
            // comboFileType_SelectedIndexChanged, which maps the label back to ".png".
            comboFileType.SelectedItem = this.TemplateHandler.GetLabel(ExternalConfig.TypeSaveFormat);          
        }

        /// <summary>
        /// Keys are the six slots. Field and separator values are combo item strings, "None"
        /// included. Format holds an extension such as ".pjpg".
        /// </summary>
        Dictionary<TypeField, string> TemplateConstructor;

        /// <summary>
        /// Same settings object FileNameTempate reads. OK writes TemplateFileName here before
        /// saving.
        /// </summary>
        ImageProcessedSettings cfg = ImageProcessedSettings.Default;

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast holds because the combo contains only the string items added in
            // InitializeComponent.
            var result = (string)((ComboBox)sender).SelectedItem;
            this.TemplateConstructor[TypeField.Text1] = result;
            this.RefreshTempateString();
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            var result = (string)((ComboBox)sender).SelectedItem;
            this.TemplateConstructor[TypeField.Separator1] = result;
            this.RefreshTempateString();
        }

        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            var result = (string)((ComboBox)sender).SelectedItem;
            this.TemplateConstructor[TypeField.Text2] = result;
            this.RefreshTempateString();
        }

        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            var result = (string)((ComboBox)sender).SelectedItem;
            this.TemplateConstructor[TypeField.Separator2] = result;
            this.RefreshTempateString();
        }

        private void comboBox5_SelectedIndexChanged(object sender, EventArgs e)
        {
            var result = (string)((ComboBox)sender).SelectedItem;
            this.TemplateConstructor[TypeField.Text3] = result;
            this.RefreshTempateString();
        }          

        private void comboFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string item = (string)((ComboBox)sender).SelectedItem;
            // The label is mapped back to its extension, for example ".*jpg(progressive)" to
            // ".pjpg".
            this.TemplateConstructor[TypeField.Format] = this.TemplateHandler.GetExtension(item);
            this.RefreshTempateString();
        }

        /// <summary>
        /// Метод для обновления шаблона.
        /// </summary>
        private void RefreshTempateString() 
        {
            // Example: First Name, "_", Last Name, "_", TimeStamp, ".pjpg" gives "[First
            // Name]_[Last Name]_[TimeStamp].jpg". ".pjpg" is shown as ".jpg", the same way
            // GetValueByType turns it into the real extension.
            this.TemplateString = GetValueTempl(TypeField.Text1) + GetValueTempl(TypeField.Separator1) +
                GetValueTempl(TypeField.Text2) + GetValueTempl(TypeField.Separator2) + GetValueTempl(TypeField.Text3) +
                (this.TemplateConstructor[TypeField.Format] == ".pjpg" ? ".jpg" : this.TemplateConstructor[TypeField.Format]);

            // A leading '.' can only happen when every field and separator is "None", so the name
            // would be just the extension. OK stays disabled until something is picked.
            if (this.TemplateString[0] == '.')
            {
                this.OkButton.Enabled = false;
                this.TemplateEdit.ForeColor = Color.Red;
            }
            else
            {
                this.OkButton.Enabled = true;
                this.TemplateEdit.ForeColor = Color.Black;
            }

            this.TemplateEdit.Text = this.TemplateString; 
        }

        /// <summary>
        /// Метод для получения строки с выбранным шаблоном.
        /// </summary>
        /// <param name="type">
        /// Выбранный шаблон для имени файла.
        /// </param>
        /// <returns>
        /// Строка дополняемого шаблона.
        /// </returns>
        private string GetValueTempl(TypeField type) 
        {
            // "None" leaves the slot out of the name.
            if (this.TemplateConstructor[type] == "None")
            {
                return string.Empty;
            }

            // Separators go in bare, so "_" between two fields previews as "[First Name]_[Last
            // Name]".
            if (type == TypeField.Separator1 || type == TypeField.Separator2)
            {
                return this.TemplateConstructor[type];
            }

            // Field names are bracketed only in the preview so they stand apart from separators.
            // The stored settings keep them without brackets.
            return "[" + this.TemplateConstructor[type] + "]";
        }

        /// <summary>
        /// Метод корректирует пустую строку в "None".
        /// </summary>
        /// <param name="str">
        /// Преоразуемое значение.
        /// </param>
        /// <returns>
        /// "None", если результат пустая строка.
        /// </returns>
        private string SetCorrectValueTempl(string str)
        {
            // Only the exact empty string becomes "None". Any other value, whitespace included, is
            // returned unchanged.
            return str == string.Empty ? "None" : str; 
        }


        /// <summary>
        /// Handler for OK. The button's DialogResult closes the dialog after this runs, and Cancel
        /// saves nothing.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // This is the stored extension, e.g. ".pjpg", not the ".jpg" the preview shows, so the
            // progressive choice survives into ExternalConfig.
            string format = this.TemplateConstructor[TypeField.Format];
            if (format != ExternalConfig.TypeSaveFormat)
            {
                ExternalConfig.TypeSaveFormat = format;
            }

            // Layout parsed by NameConstruct, e.g. "Txt1=First Name;Sp1=_;Txt2=Last
            // Name;Sp2=_;Txt3=TimeStamp;Type=.jpg". The key lengths 5, 4, 5, 4, 5, 5 match its
            // Substring offsets, so renaming a key means changing both places.
            this.cfg.TemplateFileName = "Txt1=" + this.TemplateConstructor[TypeField.Text1] + ";Sp1=" +
                this.TemplateConstructor[TypeField.Separator1] + ";Txt2=" + this.TemplateConstructor[TypeField.Text2]
                + ";Sp2=" + this.TemplateConstructor[TypeField.Separator2] + ";Txt3=" +
                this.TemplateConstructor[TypeField.Text3] + ";Type=" + this.TemplateConstructor[TypeField.Format];

            this.cfg.Save(true);
        }
        
        /// <summary>
        /// components holds designer-created non-control components. The child controls are
        /// disposed through the base Form.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.ComboBox comboBox4;
        private System.Windows.Forms.ComboBox comboBox5;
        private System.Windows.Forms.ComboBox comboFileType;
        /// <summary>
        /// Its Enabled state is set by RefreshTempateString, so OK can only be pressed while the
        /// pattern has at least one field or separator.
        /// </summary>
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Read-only preview whose text and colour are set only by RefreshTempateString.
        /// </summary>
        private System.Windows.Forms.TextBox TemplateEdit;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// The item strings set here are matched exactly elsewhere. The field items go through the
        /// GetValueByType switch and the file type labels go through GetLabel and GetExtension.
        /// Renaming an item means changing those lists too, or selections map to empty strings.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConstructorNameFiles));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.comboBox5 = new System.Windows.Forms.ComboBox();
            this.comboFileType = new System.Windows.Forms.ComboBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TemplateEdit = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(231, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please, select  the template  names for  images.";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "#ID",
            "First Name",
            "Last Name",
            "TimeStamp",
            "None"});
            this.comboBox1.Location = new System.Drawing.Point(6, 19);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(310, 23);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "-",
            "_",
            "None"});
            this.comboBox2.Location = new System.Drawing.Point(6, 55);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(310, 23);
            this.comboBox2.TabIndex = 2;
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // comboBox3
            // 
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            "#ID",
            "First Name",
            "Last Name",
            "TimeStamp",
            "None"});
            this.comboBox3.Location = new System.Drawing.Point(6, 98);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(310, 23);
            this.comboBox3.TabIndex = 3;
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            // 
            // comboBox4
            // 
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox4.FormattingEnabled = true;
            this.comboBox4.Items.AddRange(new object[] {
            "-",
            "_",
            "None"});
            this.comboBox4.Location = new System.Drawing.Point(6, 138);
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.Size = new System.Drawing.Size(310, 23);
            this.comboBox4.TabIndex = 4;
            this.comboBox4.SelectedIndexChanged += new System.EventHandler(this.comboBox4_SelectedIndexChanged);
            // 
            // comboBox5
            // 
            this.comboBox5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox5.FormattingEnabled = true;
            this.comboBox5.Items.AddRange(new object[] {
            "#ID",
            "First Name",
            "Last Name",
            "TimeStamp",
            "None"});
            this.comboBox5.Location = new System.Drawing.Point(6, 180);
            this.comboBox5.Name = "comboBox5";
            this.comboBox5.Size = new System.Drawing.Size(310, 23);
            this.comboBox5.TabIndex = 5;
            this.comboBox5.SelectedIndexChanged += new System.EventHandler(this.comboBox5_SelectedIndexChanged);
            // 
            // comboFileType
            // 
            this.comboFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFileType.FormattingEnabled = true;
            this.comboFileType.Items.AddRange(new object[] {
            ".*jpg(standart)",
            ".*jpg(progressive)",
            ".*png",
            ".*bmp",
            ".*tiff"});
            this.comboFileType.Location = new System.Drawing.Point(74, 276);
            this.comboFileType.Name = "comboFileType";
            this.comboFileType.Size = new System.Drawing.Size(148, 21);
            this.comboFileType.TabIndex = 6;
            this.comboFileType.SelectedIndexChanged += new System.EventHandler(this.comboFileType_SelectedIndexChanged);
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(91, 415);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 7;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(179, 415);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.comboBox2);
            this.groupBox1.Controls.Add(this.comboBox3);
            this.groupBox1.Controls.Add(this.comboBox4);
            this.groupBox1.Controls.Add(this.comboBox5);
            this.groupBox1.Location = new System.Drawing.Point(12, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(322, 212);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "File Name";
            // 
            // TemplateEdit
            // 
            this.TemplateEdit.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TemplateEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.TemplateEdit.Location = new System.Drawing.Point(12, 356);
            this.TemplateEdit.Name = "TemplateEdit";
            this.TemplateEdit.ReadOnly = true;
            this.TemplateEdit.Size = new System.Drawing.Size(322, 26);
            this.TemplateEdit.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 340);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Template:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 279);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "File Type:";
            // 
            // ConstructorNameFiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 450);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.TemplateEdit);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.comboFileType);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConstructorNameFiles";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WizzForms";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
