/*
 * Builds an image file name from a saved template of three text parts, two separators and a
 * format. NameConstruct must run first: it fills TemplateConstructor, either with a default or by
 * parsing the settings string. GetFileName then joins each part's value from GetValueByType, which
 * turns labels into names or an ID and strips characters from a fixed list. The TransformType
 * list, filled by InitialTransformTypeFile, maps extensions to display labels both ways.
 */
namespace ImageProcessing
{   
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DalviVia.Configuration.WizzForms;

    public class FileNameTempate 
    {
        /// <summary>
        /// Keyed by the six TypeField slots; it stays null until NameConstruct runs, so
        /// GetValueByType and GetFileName throw before that.
        /// </summary>
        private Dictionary<TypeField, string> TemplateConstructor;
        List<KeyValuePair<string, string>> TransformType;
        private string _firstName;
        private string _lastName;
        private string _number;       


        public FileNameTempate()
        {
            this.TransformType = new List<KeyValuePair<string, string>>();
        }

        public FileNameTempate(string firstName, string lastName, string number)
            : this()
        {
            this._firstName = firstName;
            this._lastName = lastName;
            this._number = number;
        }

        /// <summary>
        /// When true, name and ID values come from the constructor arguments; when false, they come
        /// from ExternalConfig.
        /// </summary>
        public bool isCreditCardInt = false;
       
        private ImageProcessedSettings cfg = ImageProcessedSettings.Default;

        /// <summary>
        /// Maps the spellings 'Last name', 'First name', '#Id' and 'Timestamp' onto the exact
        /// labels that GetValueByType's switch matches; any other value passes through unchanged.
        /// </summary>
        private string TranslatorFromOld(string value)
        {
            if (value == "Last name") return "Last Name";
            if (value == "First name") return "First Name";
            if (value == "#Id") return "#ID";
            if (value == "Timestamp") return "TimeStamp";
            return value;
        }

        public Dictionary<TypeField, string> NameConstruct() 
        {
            // Only an exactly empty setting picks the default First Name_Last Name_TimeStamp
            // layout; any other value must be in the six-part form parsed below.
            if (this.cfg.TemplateFileName == string.Empty)
            {
                this.TemplateConstructor = new Dictionary<TypeField, string>()
                {
                    { TypeField.Text1, "First Name" }, { TypeField.Separator1, "_" },
                    { TypeField.Text2, "Last Name" }, { TypeField.Separator2, "_" },
                    { TypeField.Text3, "TimeStamp" }, { TypeField.Format, ExternalConfig.TypeSaveFormat }
                };
            }
            else
            {
                this.TemplateConstructor = new Dictionary<TypeField, string>()
                {
                    { TypeField.Text1, "" }, { TypeField.Separator1, "" },
                    { TypeField.Text2, "" }, { TypeField.Separator2, "" },
                    { TypeField.Text3, "" }, { TypeField.Format, ExternalConfig.TypeSaveFormat }
                };

                // Each of the six ';'-separated parts drops a fixed prefix: five characters for
                // text and format parts, four for separators. For example, a seven-character
                // separator part keeps its last three characters. Fewer than six parts, or a part
                // shorter than its prefix, throws.
                var split = cfg.TemplateFileName.Split(';');
                this.TemplateConstructor[TypeField.Text1] = TranslatorFromOld(split[0].Substring(5));
                this.TemplateConstructor[TypeField.Separator1] = split[1].Substring(4);
                this.TemplateConstructor[TypeField.Text2] = TranslatorFromOld(split[2].Substring(5));
                this.TemplateConstructor[TypeField.Separator2] = split[3].Substring(4);
                this.TemplateConstructor[TypeField.Text3] = TranslatorFromOld(split[4].Substring(5));
                this.TemplateConstructor[TypeField.Format] = split[5].Substring(5);
            }

            return this.TemplateConstructor;
        }     

        public string GetValueByType(TypeField type) 
        {
            var result = string.Empty;

            if (type == TypeField.Text1 || type == TypeField.Text2 || type == TypeField.Text3)
            {
                // Labels are compared exactly; any other text leaves the part empty.
                switch (this.TemplateConstructor[type])
                {
                    case "Last Name":

                        result = !isCreditCardInt ? ExternalConfig.LastName : this._lastName;
                        break;

                    case "First Name":

                        result = isCreditCardInt ? this._firstName : ExternalConfig.FirstName;
                        break;

                    case "#ID":

                        result = isCreditCardInt ? this._number : ExternalConfig.Number;
                        break;

                    case "TimeStamp":

                        // The literal {0} composite-format placeholder stands in for the time, and
                        // CheckAndCorrectValue leaves braces untouched.
                        result = "{0}";
                        break;

                    case "None":

                        result = string.Empty;
                        break;

                    default:
                        break;
                }
            }

            if (type == TypeField.Separator1 || type == TypeField.Separator2)
            {
                // The label None means no separator; any other text, for example '_', is used as
                // it is.
                if (this.TemplateConstructor[type] == "None")
                {
                    result = string.Empty;
                }
                else
                {
                    result = this.TemplateConstructor[type];
                }
            }

            if (type == TypeField.Format)
            {
                // Progressive JPEG is written with the .jpg extension; other formats pass through
                // unchanged.
                result = this.TemplateConstructor[type] == ".pjpg" ? ".jpg" : this.TemplateConstructor[type];
            }

            result = this.CheckAndCorrectValue(result);

            return result;
        }
     
        /// <summary>
        /// Removes every occurrence of each of the characters &lt; &gt; " / : | * ?, so 'a:b?c'
        /// becomes 'abc'; a null input throws.
        /// </summary>
        public string CheckAndCorrectValue(string result) 
        {
            List<string> replaceItem = new List<string>();

            replaceItem.Add("<");
            replaceItem.Add(">");
            replaceItem.Add("\"");
            replaceItem.Add("/");
            replaceItem.Add(":");
            replaceItem.Add("|");
            replaceItem.Add("*");
            replaceItem.Add("?");

            foreach (var item in replaceItem)
            {
                if (result.Contains(item))
                {
                    result = result.Replace(item, "");
                }
            }          

            return result;
        }

        /// <summary>
        /// Appends on every call, so a second call duplicates the entries; lookups stop at the
        /// first match, so their results stay the same.
        /// </summary>
        public void InitialTransformTypeFile() 
        {
            this.TransformType.Add(new KeyValuePair<string, string>(".jpg", ".*jpg(standart)"));
            this.TransformType.Add(new KeyValuePair<string, string>(".pjpg", ".*jpg(progressive)"));
            this.TransformType.Add(new KeyValuePair<string, string>(".png", ".*png"));
            this.TransformType.Add(new KeyValuePair<string, string>(".bmp", ".*bmp"));
            this.TransformType.Add(new KeyValuePair<string, string>(".tiff", ".*tiff"));
        }
        
        /// <summary>
        /// Extension to label lookup, returning an empty string when nothing matches. GetExtension is
        /// the reverse.
        /// </summary>
        public string GetLabel(string extension) 
        { 
            var result = string.Empty;
            
            foreach (var item in this.TransformType)
            {
                if (item.Key == extension)
                {
                    result = item.Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reverse of GetLabel: '.*jpg(progressive)' gives '.pjpg'. An unknown label, or a list not
        /// yet filled, gives an empty string.
        /// </summary>
        public string GetExtension(string label)
        {
            var result = string.Empty;

            foreach (var item in this.TransformType)
            {
                if (item.Value == label)
                {
                    result = item.Key;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Метод для получения имени файла подготовленного согласно созданному шаблону.
        /// </summary>
        public string GetFileName() 
        {           
            // With the default template, values X and Y, and format .png, this returns
            // 'X_Y_{0}.png'.
            return this.GetValueByType(TypeField.Text1) + this.GetValueByType(TypeField.Separator1) + 
                this.GetValueByType(TypeField.Text2) + this.GetValueByType(TypeField.Separator2) +
                this.GetValueByType(TypeField.Text3) + this.GetValueByType(TypeField.Format);
        }
    }
}
