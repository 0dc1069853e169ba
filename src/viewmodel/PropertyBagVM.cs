/*
 * View model behind a property bag explorer window: it loads a bag from an XML or JSON file, shows
 * it as a tree of PropertyBagItemVM items with a selection and a name/value filter, and writes the
 * bag back out as XML or JSON. Setting XmlFilePath starts LoadSelectedFile on a worker task. That
 * method picks the XML or JSON loader from the file extension and ends by assigning Container.
 * Assigning Container rebuilds the root item and raises change notifications for the tree, the
 * selection and the text views. Commands open file dialogs through SelectFile, and the chosen path
 * is fed back into XmlFilePath or ExportToXmlFilePath, so loading and exporting both run from
 * property setters.
 */
namespace iPropertyBagExplorer.viewmodel {
    using iJsonBrowser;
    using iPropertyBagExplorer.Properties;
    using dorsato.gen;
    using dorsato.root;
    using dorsato.ToolBox;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Linq;

    public delegate void SelectedDataItemChangedHandler(object sender, ObjProperty item);
    public class PropertyBagVM : XObjectNotifier {


        #region members

        #region private members

        protected PropertyBagItemVM _rootItem;
        protected PropertyBagItemVM _selectedItem;
        private const string _fileDlgFilterJson = "json file|*.json|All files|*.*";
        /// <summary>
        /// Extension patterns that send a file to the XML loader. The XML entry of _fileDlgFilter
        /// repeats this list, so keep the two matching if files listed under the XML filter should
        /// also load as XML.
        /// </summary>
        private const string _fileXmlExtensions = "*.xml;*.xaml;*.xsd;*.wsdl;*.csproj;*.vbproj;*.dwproj;*.rptproj;*.config;*.dim;*.ds?;*.cube;*.partitions;*.manifest;*.database;*.rsd;*.rds;*.rdl";
        private const string _fileDlgFilter = "json property bag files|*.json|xml files|*.xml;*.xaml;*.xsd;*.wsdl;*.csproj;*.vbproj;*.dwproj;*.rptproj;*.config;*.dim;*.ds?;*.cube;*.partitions;*.manifest;*.database;*.rsd;*.rds;*.rdl|All files|*.*";

        #endregion private members
        #region protected members

        protected PropertyBagContainer _container;
        protected string _bagFilePath;
        protected string _exportFilePath;

        #endregion protected members
        #region events

        public event SelectedBagItemChangedHandler SelectedItemChanged;
        public event ViewModeChangedHandler ViewModeChanged;

        #endregion events


        /// <summary>
        /// Collects every error, warning and success message; Status exposes it to the view.
        /// </summary>
        protected ObjectStatusVM _objectStatus = new ObjectStatusVM(new iObjectStatus());
        /// <summary>
        /// Static, so the view mode is shared by every PropertyBagVM instance, and changing it on
        /// one changes what all the others return.
        /// </summary>
        protected static BagViewMode _viewMode = BagViewMode.viewAll;
        protected string _filterName = "";
        protected string _filterValue = "";

        /// <summary>
        /// True only while a file reader is being opened; CanOpenFile reads it to disable both open
        /// commands.
        /// </summary>
        protected bool _loadingFile = false;
        protected PropertyBagSourceType _bagSourceType = PropertyBagSourceType.Unknown;
        /// <summary>
        /// Formatted text of the last loaded JSON file; it is set to empty when an XML file is
        /// loaded.
        /// </summary>
        protected string _sourceJsonString = null;
        private ICommand _exportToXmlCommand = null;
        private ICommand _exportToJsonCommand = null;
        private ICommand _openFileCommand = null;
        private ICommand _openFredFileCommand = null;

        /// <summary>
        /// Set by OpenFredFileCommand before the open dialog is shown, and cleared at the end of
        /// every JSON parse, whether it succeeds or fails.
        /// </summary>
        protected bool _isFredResponseFile = false;
        /// <summary>
        /// Makes ExportToXmlFilePath and SelectFile use JSON instead of XML; ExportToJsonCommand
        /// holds it true only while its dialog and export run.
        /// </summary>
        protected bool _exportJson = false;

        #endregion members


        #region constructors

        public PropertyBagVM() : base() {
        }

        public PropertyBagVM(PropertyBagContainer container) {
            Container = container;
        }

        #endregion constructors


        #region public properties

        public BagViewMode ViewMode {
            get { return _viewMode; }
            set {
                // ViewModeChanged is raised after the property notification, and only when the
                // value really changes.
                if (value == _viewMode) return;
                _viewMode = value;
                NotifyPropertyChanged();
                if (ViewModeChanged != null) ViewModeChanged(this, value);
            }
        }

        public string FilterName {
            get { return _filterName; }
            set {
                if (value == _filterName) return;
                _filterName = value;
                NotifyPropertyChanged(() => FilterName);
                // Every change also notifies FilteredItems, so the view reruns the search with the
                // new name.
                NotifyPropertyChanged(() => FilteredItems);
            }
        }

        public string FilterValue {
            get { return _filterValue; }
            set {
                if (value == _filterValue) return;
                _filterValue = value;
                NotifyPropertyChanged(() => FilterValue);
                NotifyPropertyChanged(() => FilteredItems);
            }
        }

        public String XmlShortFilePath {
            // Gives only the file name, e.g. "bag.json" for "C:\data\bag.json"; it is null until a
            // path is set.
            get { return _bagFilePath == null ? null : Path.GetFileName(_bagFilePath); }
        }

        public String XmlFilePath {
            get { return _bagFilePath; }
            set {
                _bagFilePath = value;
                if (string.IsNullOrWhiteSpace(_bagFilePath)) return;
                // The load starts on a worker thread and is not awaited, so the notifications
                // below go out before loading finishes. A blank path is stored but returns early
                // with no notification.
                Task.Run(() => LoadSelectedFile());
                NotifyPropertyChanged(() => XmlFilePath);
                NotifyPropertyChanged(() => XmlShortFilePath);
                NotifyPropertyChanged(() => CurrentDirectory);
            }
        }

        public PropertyBagSourceType BagSourceType {
            get { return _bagSourceType; }
            protected set {
                if (value == _bagSourceType) return;
                _bagSourceType = value;
                NotifyPropertyChanged(() => BagSourceType);
            }
        }

        public String ExportToXmlFilePath {
            get { return _exportFilePath; }
            set {
                _exportFilePath = value;
                // Setting this path performs the export at once, as JSON when _exportJson is set
                // and as XML otherwise. The notifications follow the write so the view picks up
                // its status messages.
                if (_exportJson) 
                    ExportToJsonFile();
                else
                    ExportToXmlFile();
                NotifyPropertyChanged(() => ExportToXmlFilePath);
                NotifyPropertyChanged(() => Status);
                if (_objectStatus != null) _objectStatus.RaiseStatusChanged();
            }
        }

        private void ExportToXmlFile() {
            
            // Writes the container's XML element tree to _exportFilePath. Nothing happens without
            // a container or a path, and only failures are reported, as error messages.
            if(_container==null || string.IsNullOrEmpty(_exportFilePath)) return;
            XElement xml = _container.ToXmlElement();
            if (xml == null) {
                AddErrorMessage("Could not get the root Xml element");
            } else {
                try {
                    xml.Save(_exportFilePath);
                } catch (Exception ex) {
                    AddErrorMessage("Error writing to file: " + ex.Message);
                }
            }
        }

        private async void ExportToXmlFileString() {

            if (_container == null || string.IsNullOrEmpty(_exportFilePath)) return;
            if (_rootItem == null || string.IsNullOrEmpty(_exportFilePath)) return;

            // Namespaces are switched off only while XmlString is read, and then set back to the
            // value they had before.
            bool cur_omit = _rootItem.OmitXmlNamespaces;
            _rootItem.OmitXmlNamespaces=true;
            string xml = "<?xml version=\"1.0\" encoding=\"utf - 8\"?>\r\n" + _rootItem.XmlString;
            _rootItem.OmitXmlNamespaces = cur_omit;

            StreamWriter stream = new StreamWriter(_exportFilePath, false, System.Text.Encoding.UTF8);
            await stream.WriteAsync(xml);
            stream.Flush();
            stream.Close();
        }

        private void ExportToJsonFile() {

            if (_container == null || string.IsNullOrEmpty(_exportFilePath)) return;
            // An absent or empty bag exits with no message. Serialization and write failures are
            // logged to Status, and an existing file is replaced with UTF-8 indented JSON.
            if (_container == null || _container.PropertyBag == null || _container.PropertyBag.Count <= 0) return;

            string json = null;
            try {
                json = JsonConvert.SerializeObject(_container.PropertyBag, Formatting.Indented);
            } catch (Exception ex) {
                Status.AddError("Could not serialize property bag: " + ex.Message);
                return;
            }
            if (string.IsNullOrEmpty(json)) {
                Status.AddError("Could not serialize property bag");
                return;
            }
            StreamWriter stream = null;
            try {
                stream = new StreamWriter(_exportFilePath, false, System.Text.Encoding.UTF8);
                stream.Write(json);
                Status.AddSuccess("Property bag saved to '" + _exportFilePath + "' ok");
            } catch (Exception ex) {
                Status.AddError("Error writing to file: " + ex.Message);
                return;
            } finally {
                // Closing in finally releases the file even when Write throws.
                if(stream!=null) stream.Close();
            }
        }

        public String XmlString {
            get { return _container == null || _container.PropertyBag == null ? null : _container.XmlString; }
        }

        public String JsonString {
            // The bag is serialized again on each read, so the text always reflects the current
            // bag.
            get { return _container == null || _container.PropertyBag == null ? null : JsonConvert.SerializeObject(_container.PropertyBag, Formatting.Indented); }
        }

        public String SourceJsonString {
            // Tabs are shown as two spaces each.
            get { return _sourceJsonString == null ? null : _sourceJsonString.Replace("\t", "  "); }
        }

        public ObjectStatusVM Status {
            get { return _objectStatus; }
        }

        public string CurrentDirectory {
            // The process working directory, not the directory of the loaded file.
            get { return Directory.GetCurrentDirectory(); }
        }

        public PropertyBagContainer Container {
            get { return _container; }
            set {
                // Assigning the same instance again does nothing. A new container drops the
                // selection, rebuilds the tree from the new bag, notifies every bound view and
                // raises SelectedItemChanged with null.
                if (ReferenceEquals(value, _container))
                    return;
                _selectedItem = null;
                _container = value;
                ReBuildList();
                NotifyPropertyChanged(() => Container);
                NotifyPropertyChanged(() => Root);
                NotifyPropertyChanged(() => Root.Children);
                NotifyPropertyChanged(() => SelectedItem);
                NotifyPropertyChanged(() => XmlString);
                NotifyPropertyChanged(() => JsonString);
                NotifyPropertyChanged(() => SourceJsonString);
                if (SelectedItemChanged != null) SelectedItemChanged(this, _selectedItem);
            }
        }

        ///<summary>Gets or sets the root item in this treeview</summary>
        public PropertyBagItemVM Root {
            get { return _rootItem; }
            set {
                if (ReferenceEquals(value, _rootItem)) return;
                _rootItem = value;
                NotifyPropertyChanged(() => Root);
                NotifyPropertyChanged(() => SelectedItem);
            }
        }


        ///<summary>Gets or sets the currently selected data item in this treeview</summary>
        public PropertyBagItemVM SelectedItem {
            get { return _selectedItem; }
            set {
                if (ReferenceEquals(value, _selectedItem)) return;
                // Clears IsSelected on the old item before setting it on the new one, so the
                // tree's highlight follows this property.
                if (_selectedItem != null) _selectedItem.IsSelected=false;                
                _selectedItem = value;
                if (_selectedItem != null) _selectedItem.IsSelected=true;
                NotifyPropertyChanged(() => SelectedItem);
                if (SelectedItemChanged != null) SelectedItemChanged(this, _selectedItem);
            }
        }

        public IList<PropertyBagItemVM> FilteredItems {
            get {
                // Returns null when there is no tree or both filters are empty.
                if (_container == null || _rootItem==null || _rootItem.Node==null 
                    || (string.IsNullOrEmpty(_filterName) && string.IsNullOrEmpty(_filterValue))) return null;
                // Searches the root node by name and value, then narrows the hits through
                // PropertyBagReader's TextFinder. Each remaining hit is wrapped in a
                // PropertyBagItemVM that has no owner and no parent. With no TextFinder, or when
                // it returns null, the list comes back empty, not unfiltered.
                List<ObjProperty> items = _rootItem.Node.SearchList(_filterName, _filterValue);
                IList<PropertyBagItemVM> list = new List<PropertyBagItemVM>();
                var finder = PropertyBagReader.Instance.TextFinder;
                if (items != null) {
                    if (finder != null) {
                        var filteredItems = finder.FindItems(items);
                        if (filteredItems != null) {
                            items = filteredItems.ToList();
                            foreach (var item in items) {
                                list.Add(new PropertyBagItemVM(null, null, item));
                            }
                        }
                    }
                }
                return list;
            }
        }

        #endregion public properties


        public PropertyBagItemVM FindItem(ObjProperty dataItem, bool expandParentItems) {
            // Passes the search and expandParentItems to the root item; returns null when nothing
            // is loaded or dataItem is null.
            if (dataItem == null || _rootItem == null) return null;
            return _rootItem.FindDataItem(dataItem, expandParentItems);
        }

        /// <summary>
        /// Wraps the whole bag in a synthetic ObjProperty, first named after the container and then
        /// renamed "Root", and makes it the expanded root of the tree. An absent or empty bag
        /// leaves _rootItem null, so Root and Containers become null. It is called only from the
        /// Container setter, which raises the Root notifications itself.
        /// </summary>
        private void ReBuildList() {
            _rootItem = null;
            PropertyBag bag = _container == null ? null : _container.PropertyBag;
            if (bag == null || bag.Count <= 0) return;
            ObjProperty root_item = new ObjProperty(_container.Name, null, false);
            root_item.Value = _container.PropertyBag;
            _rootItem = new PropertyBagItemVM(this, null, root_item) {IsExpanded= true };
            if (_rootItem.Node != null) _rootItem.Node.Name = "Root";
            NotifyPropertyChanged(() => Containers);
        }


        /// <summary>
        /// A one-item list holding the root, for controls that bind to a collection of top-level
        /// items; null when there is no root.
        /// </summary>
        public IList<PropertyBagItemVM> Containers {
            get {
                if (_rootItem == null) return null;
                List<PropertyBagItemVM> list = new List<PropertyBagItemVM>();
                list.Add(_rootItem);
                return list;
            }
        }


        /// <summary>
        /// Sends a message to the matching status list and notifies Status; any status other than
        /// inError, warning or ok is dropped without a notification.
        /// </summary>
        private void AddStatusMessage(string message, iStatusFinal status) {
            switch (status) {
                case iStatusFinal.inError: _objectStatus.AddError(message); break;
                case iStatusFinal.warning: _objectStatus.AddWarning(message); break;
                case iStatusFinal.ok: _objectStatus.AddSuccess(message); break;
                default: return;
            }
            NotifyPropertyChanged(() => Status);
        }

        protected void AddErrorMessage(string message) {
            AddStatusMessage(message, iStatusFinal.inError);
        }

        protected void AddWarningMessage(string message) {
            AddStatusMessage(message, iStatusFinal.warning);
        }

        protected void AddSuccessMessage(string message) {
            AddStatusMessage(message, iStatusFinal.ok);
        }

        private static bool IsXmlFileExtension(string extension) {
            if (String.IsNullOrEmpty(extension)) return false;
            string[] exts = _fileXmlExtensions.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
            // Each pattern drops its leading "*" and matches the whole extension case-insensitively,
            // "?" standing for one character, so ".dsv" fits "*.ds?".
            return exts.Any(s => Regex.IsMatch(extension, "^" + Regex.Escape(s.TrimStart('*')).Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Files missing, unreadable or not well-formed XML log an error and return false. For XML,
        /// the reader is opened and the document parsed on worker tasks, then the root element is
        /// parsed into a new Container, which rebuilds the tree.
        /// </summary>
        protected async Task<bool> LoadSelectedFile() {
            if (String.IsNullOrEmpty(_bagFilePath)) return false;
            if (!File.Exists(_bagFilePath)) {
                AddErrorMessage("File not found : " + _bagFilePath);
                return false;
            }
            string extension = Path.GetExtension(_bagFilePath);
            // Cleared before branching so an XML load shows no source JSON from an earlier file;
            // the JSON loader overwrites it.
            _sourceJsonString = "";
            // Any extension that IsXmlFileExtension does not match, .json included, goes to the
            // JSON loader; ".xml", for example, matches "*.xml".
            if (!IsXmlFileExtension(extension)) {
                return await LoadJsonFile();
            }
            StreamReader stream = null;
            XDocument doc = null;
            _objectStatus.StatusObject.Status = iTaskStatus.running;
            // _loadingFile is reset in finally, whether opening the reader succeeds or fails.
            _loadingFile = true;
            try {
                stream = await Task.Run(() => {
                    return new StreamReader(_bagFilePath);
                });
            } catch (Exception ex) {
                AddErrorMessage(ex.Message);
                _objectStatus.StatusObject.Status = iTaskStatus.inError;
                return false;
            } finally {
                _loadingFile = false;
            }
            try {
                var settings = new System.Xml.XmlReaderSettings();
                // Comments are skipped while reading.
                settings.IgnoreComments = true;
                // Disable DTD processing all together
                settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                // With no resolver, no external entities or schemas are fetched while reading.
                settings.XmlResolver = null;
                doc = await Task.Run(() => {
                    return XDocument.Load(System.Xml.XmlReader.Create(stream, settings));
                });
            } catch (Exception ex) {
                AddErrorMessage(ex.Message);
                _objectStatus.StatusObject.Status = iTaskStatus.inError;
                return false;
            } finally {
                // The reader is closed after parsing, on success and on failure.
                stream.Close();
            }
            Container = await Task.Run(() => {
                return PropertyBagContainer.ParseXml(doc.Root);
            });
            // Success status, source type and messages are set only after Container has been
            // replaced.
            _objectStatus.StatusObject.Status = iTaskStatus.success;
            BagSourceType = PropertyBagSourceType.Xml;
            AddSuccessMessage("Parse file OK (" + _bagFilePath + ")");
            NotifyPropertyChanged(() => CurrentDirectory);
            NotifyPropertyChanged(() => Status);
            _objectStatus.RaiseStatusChanged();
            NotifyPropertyChanged(() => SelectedItem);
            return true;
        }

        /// <summary>
        /// Reads the whole file as text, keeps an indented copy for the source view, and converts
        /// the text into a PropertyBag with iJson2PropertyBag. Parent links are set through the
        /// tree, and the bag is then wrapped in a new container named "Root container". The method
        /// is virtual, so derived classes can replace it.
        /// </summary>
        protected virtual async Task<bool> LoadJsonFile() {
            if (String.IsNullOrEmpty(_bagFilePath)) return false;
            if (!File.Exists(_bagFilePath)) {
                AddErrorMessage("File not found : " + _bagFilePath);
                return false;
            }
            string json="";
            PropertyBag bagItem = null;
            _loadingFile = true;
            StreamReader stream;
            try {
                stream = await Task.Run(() => {
                    return new StreamReader(_bagFilePath);
                });
            } catch (Exception ex) {
                AddErrorMessage(ex.Message);
                Dispatcher.CurrentDispatcher.Invoke(() => {
                    _objectStatus.StatusObject.Status = iTaskStatus.inError;
                });
                return false;
            } finally {
                _loadingFile = false;
            }
            json = stream.ReadToEnd();
            stream.Close();
            // Both filters are cleared before the new bag arrives, so the previous search is not
            // applied to it.
            FilterName = FilterValue = "";
            string jsonFormatted;
            try {
                // Text that fails JToken.Parse is kept as it was read, and the parse below then
                // reports the error.
                jsonFormatted = JToken.Parse(json)?.ToString(Formatting.Indented);
            } catch (Exception) {
                jsonFormatted = json;
            }
            _sourceJsonString = jsonFormatted;

            _objectStatus.StatusObject.Status = iTaskStatus.running;
            try {
                bagItem = iJson2PropertyBag.ParseJsonString(json);
            } catch (Exception ex) {
                Dispatcher.CurrentDispatcher.Invoke(() => {
                    AddErrorMessage("Error parsing service json property: " + ex.Message);
                    _objectStatus.StatusObject.Status = iTaskStatus.inError;
                    NotifyPropertyChanged(() => SourceJsonString);
                    NotifyPropertyChanged(() => JsonString);
                });
                return false;
            } finally {
                _loadingFile = false;
                _isFredResponseFile = false;
                UpdatePropertyBagParenthood(bagItem, null);
            }
            Container = new PropertyBagContainer() { Name = "Root container", PropertyBag = bagItem };
            BagSourceType = PropertyBagSourceType.Json;
            _objectStatus.StatusObject.Status = iTaskStatus.success;
            AddSuccessMessage("Parse file OK (" + _bagFilePath + ")");
            NotifyPropertyChanged(() => CurrentDirectory);
            NotifyPropertyChanged(() => Status);
            if (_objectStatus != null) _objectStatus.RaiseStatusChanged();
            NotifyPropertyChanged(() => SelectedItem);
            NotifyPropertyChanged(() => JsonString);
            NotifyPropertyChanged(() => SourceJsonString);
            return true;
        }

        /// <summary>
        /// Walks the bag depth-first, setting each item's Parent to the given item and recursing
        /// into Children with that item as the new parent. It is called with null for the top
        /// level, so a bag {a:{b:1}} gives a.Parent == null and b.Parent == a.
        /// </summary>
        protected void UpdatePropertyBagParenthood(PropertyBag bag, ObjProperty parent) {
            if (bag == null) return;
            foreach (ObjProperty item in bag) {
                item.Parent = parent;
                if (item.Children != null) UpdatePropertyBagParenthood(item.Children, item);
            }
        }

        public ICommand ExportToXmlCommand {
            get {
                // Created once on first read and then cached; it opens the save dialog in XML mode
                // and is enabled whenever a container is loaded.
                if (_exportToXmlCommand == null) {
                    _exportToXmlCommand = new CommandExecuter(() => {
                        SelectFile(true);
                    }, () => CanExportToXml());
                }
                return _exportToXmlCommand;
            }
        }

        public ICommand ExportToJsonCommand {
            get {
                if (_exportToJsonCommand == null) {
                    _exportToJsonCommand = new CommandExecuter(() => {
                        // _exportJson stays true for the whole SelectFile call, because the export
                        // runs inside it through ExportToXmlFilePath. Resetting it afterwards
                        // makes the next export XML again.
                        _exportJson = true;
                        SelectFile(true);
                        _exportJson = false;
                    }, () => CanExportToXml());
                }
                return _exportToJsonCommand;
            }
        }

        private bool CanExportToXml() {
            return _container != null;
        }

        public bool IsFredResponseOptionAvailable {
            get { return Settings.Default.jalderixAccess; }
        }

        public ICommand OpenFredFileCommand {
            get {
                if (_openFredFileCommand == null) {
                    _openFredFileCommand = new CommandExecuter(() => {
                        // Marks the next load as a Fred response file, then runs the ordinary open
                        // command; the JSON loader clears the mark after parsing.
                        _isFredResponseFile = true;
                        OpenFileCommand.Execute(null);
                    }, () => CanOpenFile());
                }
                return _openFredFileCommand;
            }
        }

        public ICommand OpenFileCommand {
            get {
                if (_openFileCommand == null) {
                    _openFileCommand = new CommandExecuter(() => {
                        SelectFile(false);
                    }, () => CanOpenFile());
                }
                return _openFileCommand;
            }
        }

        private bool CanOpenFile() {
            // Both open commands stay disabled while _loadingFile is set.
            return !_loadingFile;
        }


        /// <summary>
        /// Shows a save dialog when exportToXml is true and an open dialog otherwise. The chosen
        /// path goes to ExportToXmlFilePath or XmlFilePath, whose setters do the export or the
        /// load. Cancelling, or an empty file name, does nothing.
        /// </summary>
        private void SelectFile(bool exportToXml) {
            OpenFileDialog openDialog = new OpenFileDialog();
            SaveFileDialog saveDialog = new SaveFileDialog();
            openDialog.FileName = saveDialog.FileName = "";
            openDialog.DefaultExt = saveDialog.DefaultExt = ".xml";
            // JSON exports offer only the JSON filter; all other cases use the combined filter,
            // which starts with JSON property bags.
            if (_exportJson) {
                openDialog.Filter = saveDialog.Filter = _fileDlgFilterJson;
                openDialog.FilterIndex = 0;
            } else {
                openDialog.Filter = saveDialog.Filter = _fileDlgFilter;
                openDialog.FilterIndex = 1;
            }
            // The open dialog starts in the loaded file's folder when that differs from the
            // working directory; path errors are ignored and the dialog keeps its default folder.
            if (!String.IsNullOrEmpty(_bagFilePath)) {
                try {
                    string current = Directory.GetCurrentDirectory();
                    string path = Path.GetDirectoryName(_bagFilePath);
                    if (path != current) openDialog.InitialDirectory = path;
                } catch (Exception) {
                }
            }
            saveDialog.OverwritePrompt = true;
            openDialog.Title = "Xml Explorer - Open file";
            saveDialog.Title = _exportJson ? "Property bag Explorer - Export to json file" : "Property bag Explorer - Export to Xml file";
            bool? ok = exportToXml ? saveDialog.ShowDialog() : openDialog.ShowDialog();
            if (ok != true) return;
            string filePath = exportToXml ? saveDialog.FileName : openDialog.FileName;
            if (String.IsNullOrEmpty(filePath)) return;
            // exportToXml is also true for JSON exports; the format is chosen later from
            // _exportJson.
            if (exportToXml) {
                ExportToXmlFilePath = filePath;
            } else XmlFilePath = filePath;
        }


        #region Internal

        /// <summary>
        /// Expands the root and its direct children only; deeper levels keep their state.
        /// </summary>
        internal void ExpandRootNodes() {
            if (_rootItem == null) return;
            _rootItem.IsExpanded=true;
            if (_rootItem.Children == null) return;
            foreach (var vm in _rootItem.Children)
                vm.IsExpanded=true;
        }

        internal void SetContainerAndFileName(PropertyBagContainer container, string name) {
            Container = container;
            // Writes the field instead of going through XmlFilePath, whose setter would start
            // loading the file again.
            _bagFilePath = name;
            NotifyPropertyChanged(() => XmlFilePath);
        }



        #endregion Internal


    }
}
