namespace PDFJunction.UI
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Job definition class for saving and loading job definitions
    /// </summary>
    internal class JobDefinition
    {
        /// <summary>
        /// Xml document for loading and saving job definition files
        /// </summary>
        private static XmlDocument xmlDoc;

        /// <summary>The operation.</summary>
        private string _operation;

        /// <summary>The source folder.</summary>
        private string _sourcefiles;

        /// <summary>The source type.</summary>
        private string _sourcetype;

        /// <summary>The target.</summary>
        private string _target;

        /// <summary>The job options.</summary>
        private string _joboptions;

        /// <summary>The advanced flags.</summary>
        private string _advancedflags;

        /// <summary>The meta data.</summary>
        private string _metadata;

        /// <summary>The security.</summary>
        private string _security;

        /// <summary>The document options.</summary>
        private string _docoptions;

        /// <summary> The on error continue.</summary>
        private string _onerrorcontinue;

        /// <summary>The errors.</summary>
        private string _errors;

        /// <summary>The user script.</summary>
        private string _custom_script;

        /// <summary>The pre pre_job script.</summary>
        private string _custom_script_pre_job;

        /// <summary>The post job script.</summary>
        private string _custom_script_post_job;

        /// <summary>The pre_folder script.</summary>
        private string _custom_script_pre_folder;

        /// <summary>The post_folder script.</summary>
        private string _custom_script_post_folder;

        /// <summary>The pre_file script.</summary>
        private string _custom_script_pre_file;

        /// <summary>The post_file script.</summary>
        private string _custom_script_post_file;

        /// <summary>The on error script.</summary>
        private string _custom_script_on_error;

        /// <summary>The log file.</summary>
        private string _logfile;

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>The operation.</value>
        public string Operation
        {
            get
            {
                return this._operation;
            }

            set
            {
                this._operation = value;
            }
        }

        /// <summary>
        /// Gets or sets the source type.
        /// </summary>
        /// <value>The source type.</value>
        public string Sourcetype
        {
            get
            {
                return this._sourcetype;
            }

            set
            {
                this._sourcetype = value;
            }
        }

        /// <summary>
        /// Gets or sets the source files/folder.
        /// </summary>
        /// <value>The source files/folder.</value>
        public string Sourcefiles
        {
            get
            {
                return this._sourcefiles;
            }

            set
            {
                this._sourcefiles = value;
            }
        }

        /// <summary>
        /// Gets or sets the target .
        /// </summary>
        /// <value>The target.</value>
        public string Target
        {
            get
            {
                return this._target;
            }

            set
            {
                this._target = value;
            }
        }

        /// <summary>
        /// Gets or sets the job options.
        /// </summary>
        /// <value>The job options.</value>
        public string Joboptions
        {
            get
            {
                return this._joboptions;
            }

            set
            {
                this._joboptions = value;
            }
        }

        /// <summary>
        /// Gets or sets the advanced flags.
        /// </summary>
        /// <value>The advanced flags.</value>
        public string Advancedflags
        {
            get
            {
                return this._advancedflags;
            }

            set
            {
                this._advancedflags = value;
            }
        }

        /// <summary>
        /// Gets or sets the meta data.
        /// </summary>
        /// <value>The meta data.</value>
        public string Metadata
        {
            get
            {
                return this._metadata;
            }

            set
            {
                this._metadata = value;
            }
        }

        /// <summary>
        /// Gets or sets the PDF security.
        /// </summary>
        /// <value>The PDF security.</value>
        public string Security
        {
            get
            {
                return this._security;
            }

            set
            {
                this._security = value;
            }
        }

        /// <summary> 
        /// Gets or sets the document options. 
        /// </summary>
        /// <value>The document options.</value>
        public string Docoptions
        {
            get
            {
                return this._docoptions;
            }

            set
            {
                this._docoptions = value;
            }
        }

        /// <summary>
        /// Gets or sets the on error continue value.
        /// </summary>
        /// <value>The on error continue value.</value>
        public string Onerrorcontinue
        {
            get
            {
                return this._onerrorcontinue;
            }

            set
            {
                this._onerrorcontinue = value;
            }
        }

        /// <summary>
        /// Gets or sets the errors/warnings.
        /// </summary>
        /// <value>The errors/warnings.</value>
        public string errors
        {
            get
            {
                return this._errors;
            }

            set
            {
                this._errors = value;
            }
        }

        /// <summary>
        /// Gets or sets the script file.
        /// </summary>
        /// <value>The script.</value>
        public string Custom_script
        {
            get
            {
                return this._custom_script;
            }

            set
            {
                this._custom_script = value;
            }
        }

        /// <summary>
        /// Gets or sets the pre_job custom script file.
        /// </summary>
        /// <value>The pre_job script.</value>
        public string Custom_script_pre_job
        {
            get
            {
                return this._custom_script_pre_job;
            }

            set
            {
                this._custom_script_pre_job = value;
            }
        }

        /// <summary>
        /// Gets or sets the post_job custom script file.
        /// </summary>
        /// <value>The post_job script.</value>
        public string Custom_script_post_job
        {
            get
            {
                return this._custom_script_post_job;
            }

            set
            {
                this._custom_script_post_job = value;
            }
        }

        /// <summary>
        /// Gets or sets the pre_folder custom script file.
        /// </summary>
        /// <value>The pre_folder script.</value>
        public string Custom_script_pre_folder
        {
            get
            {
                return this._custom_script_pre_folder;
            }

            set
            {
                this._custom_script_pre_folder = value;
            }
        }

        /// <summary>
        /// Gets or sets the post_folder custom script file.
        /// </summary>
        /// <value>The post_folder script.</value>
        public string Custom_script_post_folder
        {
            get
            {
                return this._custom_script_post_folder;
            }

            set
            {
                this._custom_script_post_folder = value;
            }
        }

        /// <summary>
        /// Gets or sets the pre_file custom script file.
        /// </summary>
        /// <value>The pre_file script.</value>
        public string Custom_script_pre_file
        {
            get
            {
                return this._custom_script_pre_file;
            }

            set
            {
                this._custom_script_pre_file = value;
            }
        }

        /// <summary>
        /// Gets or sets the post_file custom script file.
        /// </summary>
        /// <value>The post_file script.</value>
        public string Custom_script_post_file
        {
            get
            {
                return this._custom_script_post_file;
            }

            set
            {
                this._custom_script_post_file = value;
            }
        }

        /// <summary>
        /// Gets or sets the on_error custom script file.
        /// </summary>
        /// <value>The on_error script.</value>
        public string Custom_script_on_error
        {
            get
            {
                return this._custom_script_on_error;
            }

            set
            {
                this._custom_script_on_error = value;
            }
        }

        /// <summary>
        /// Gets or sets the log file.
        /// </summary>
        /// <value>The log file.</value>
        public string Logfile
        {
            get
            {
                return this._logfile;
            }

            set
            {
                this._logfile = value;
            }
        }

        /// <summary>
        ///  Saves the job definition.
        /// </summary>
        /// <param name="xmlFile"> xmlFile string one needs to save a job definition to.</param><returns>True or false depending on the save job operation.</returns>
        public bool SaveJobDefinition(string xmlFile)
        {
            try
            {
                var doc = new XmlDocument();
                // The root element name must stay "pdfjunction_job", because GetNodeValue builds
                // every lookup path from it.
                XmlNode topNode = doc.CreateElement("pdfjunction_job");
                doc.AppendChild(topNode);

                // Each field is written as a child element named after its property in lower case,
                // because loading lowers the property name to find the element. Element order does
                // not matter to LoadJobDefinition, which looks each one up by name.
                XmlNode node = doc.CreateElement("operation");
                node.InnerText = this.Operation;
                topNode.AppendChild(node);

                node = doc.CreateElement("sourcetype");
                node.InnerText = this.Sourcetype;
                topNode.AppendChild(node);

                node = doc.CreateElement("sourcefiles");
                node.InnerText = this.Sourcefiles;
                topNode.AppendChild(node);

                node = doc.CreateElement("target");
                node.InnerText = this.Target;
                topNode.AppendChild(node);

                node = doc.CreateElement("joboptions");
                node.InnerText = this.Joboptions;
                topNode.AppendChild(node);

                node = doc.CreateElement("advancedflags");
                node.InnerText = this.Advancedflags;
                topNode.AppendChild(node);

                node = doc.CreateElement("metadata");
                node.InnerText = this.Metadata;
                topNode.AppendChild(node);

                node = doc.CreateElement("security");
                node.InnerText = this.Security;
                topNode.AppendChild(node);

                node = doc.CreateElement("docoptions");
                node.InnerText = this.Docoptions;
                topNode.AppendChild(node);

                node = doc.CreateElement("onerrorcontinue");
                node.InnerText = this.Onerrorcontinue;
                topNode.AppendChild(node);

                node = doc.CreateElement("errors");
                node.InnerText = this.errors;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script");
                node.InnerText = this.Custom_script;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_pre_job");
                node.InnerText = this.Custom_script_pre_job;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_post_job");
                node.InnerText = this.Custom_script_post_job;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_post_job");
                node.InnerText = this.Custom_script_post_job;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_pre_folder");
                node.InnerText = this.Custom_script_pre_folder;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_post_folder");
                node.InnerText = this.Custom_script_post_folder;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_pre_file");
                node.InnerText = this.Custom_script_pre_file;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_post_file");
                node.InnerText = this.Custom_script_post_file;
                topNode.AppendChild(node);

                node = doc.CreateElement("custom_script_on_error");
                node.InnerText = this.Custom_script_on_error;
                topNode.AppendChild(node);

                node = doc.CreateElement("logfile");
                node.InnerText = this.Logfile;
                topNode.AppendChild(node);

            // Save can throw for a bad path, a missing folder or denied access. The catch below
            // turns any of these into false. The job is written beside the old file first, so a
            // failed save leaves the old file as it was.
            doc.Save(xmlFile + ".tmp");
                if (File.Exists(xmlFile))
                {
                    File.Delete(xmlFile);
                }
            File.Move(xmlFile + ".tmp", xmlFile);
            }
            catch (Exception)
            {
                // The exception is dropped, so callers learn only that the save failed, not why.
                return false;
            }

            // True is reached only when every element was built and the document was written.
            return true;
        }

        /// <summary>
        /// Loads the job definition xml file.
        /// </summary>
        /// <param name="xmlFile"> xml file string to load from.</param>
        /// <returns>Returns a job definition filled from an XML file.</returns>
        public static JobDefinition LoadJobDefinition(string xmlFile)
        {
            // Create a new object that will be filled with the data read from the xml file
            xmlDoc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;
            // Load throws for a missing file or malformed XML. Nothing here catches it, so unlike
            // SaveJobDefinition this method reports failure by exception rather than by a return
            // value.
            xmlDoc.Load(xmlFile);

            // Every value is read from the document loaded above. If any of these elements is
            // absent, GetNodeValue throws and no JobDefinition is returned.
            var jobDef = new JobDefinition
            {
                Advancedflags = GetNodeValue("Advancedflags"),
                Custom_script = GetNodeValue("Custom_script"),
                Custom_script_on_error = GetNodeValue("Custom_script_on_error"),
                Custom_script_post_file = GetNodeValue("Custom_script_post_file"),
                Custom_script_post_folder = GetNodeValue("Custom_script_post_folder"),
                Custom_script_post_job = GetNodeValue("Custom_script_post_job"),
                Custom_script_pre_file = GetNodeValue("Custom_script_pre_file"),
                Custom_script_pre_folder = GetNodeValue("Custom_script_pre_folder"),
                Custom_script_pre_job = GetNodeValue("Custom_script_pre_job"),
                Docoptions = GetNodeValue("Docoptions"),
                Joboptions = GetNodeValue("Joboptions"),
                Logfile = GetNodeValue("Logfile"),
                Metadata = GetNodeValue("Metadata"),
                Onerrorcontinue = GetNodeValue("Onerrorcontinue"),
                errors = GetNodeValue("errors"),
                Operation = GetNodeValue("Operation"),
                Security = GetNodeValue("Security"),
                Sourcefiles = GetNodeValue("Sourcefiles"),
                Sourcetype = GetNodeValue("Sourcetype"),
                Target = GetNodeValue("Target")
            };

            // Every property holds the element's inner text, so a value saved as text always comes
            // back as text.
            return jobDef;
        }
        
        /// <summary>
        /// Gets the node value.
        /// </summary>
        /// <param name="nodeName"> node name you want to get the value for</param>
        /// <returns>Returns the inner text of the node.</returns>
        private static string GetNodeValue(string nodeName)
        {
            // The name is lowered to match the saved element names. For example,
            // "Custom_script_pre_job" becomes the path "pdfjunction_job/custom_script_pre_job".
            var xmlPath = string.Format("pdfjunction_job/{0}", nodeName.ToLower());
            // This reads the static document from the most recent LoadJobDefinition call, so it is
            // meaningful only after a load. The path is relative to the document node, so it
            // matches only under the root element. If the name repeats, the first match wins.
            var node = xmlDoc.SelectSingleNode(xmlPath);

            // When no element matches, node is null and this line throws NullReferenceException.
            return node.InnerText;
        }
    }
}
