/*
 * Builds data-transfer objects from a model and an XML input map, then writes them, or plain-text
 * files, to disk. LoadInputMap deserialises the map. GenerateInputXML picks a target type by
 * entity name and calls CreateFromMap, which recurses over the map's properties. Each leaf string
 * is resolved as a model property path, a loop-variable path, a '=' constant or a '$Dyna:'
 * literal. ForEach nodes become arrays, and their loop variable is kept in one dictionary shared
 * down the recursion. WriteXMLInputFile and both GenerateInputText overloads set the shared static
 * temp-folder field before use and grant Everyone read access to what they write.
 */
using CyroNor.VelbeNor.In.Classes.PlainText;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;
using ZetaLongPaths;
using ERP.Domain.Utilities.Logs;
using ERP.Domain.Helpers;
using CyroNor.VelbeNor.In.Classes.XML;
using System.Xml;
using ERP.Domain.Utilities.String;
using CyroNor.PcTopp;

namespace CyroNor.VelbeNor.In.Processors
{
    public static class DRInput
    {
        #region Fields

        /// <summary>
        /// Assigned from Path.GetTempPath() at the start of each writing method and read back by
        /// that same method; being static, it is shared by all callers.
        /// </summary>
        private static string WindowsUserTempFolder;
        /// <summary>
        /// Input maps are looked up relative to the application's base directory, under
        /// VelbeNor/XML/InputMaps.
        /// </summary>
        private static string VelbeNorInputMapsFolder = Path.Combine(AppContext.BaseDirectory, "VelbeNor", "XML", "InputMaps");

        #endregion Fields

        #region Properties

        /// <summary>
        /// One logger shared by every method here; Init changes its debug flag, log action and
        /// event id.
        /// </summary>
        private static DebugLog log { get; } = new DebugLog(false);

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reconfigures the shared logger; calls made before Init run with the state the logger was
        /// constructed with.
        /// </summary>
        public static void Init(bool enableDebug, int eventId,
            Action<int, EventLogEntryType, string, object[]> logAction = null)
        {
            log.IsDebugEnabled = enableDebug;
            log.LogAction = logAction;
            log.EventId = eventId;
        }
        /// <summary>
        /// Reads and deserialises the map on every call, with no caching; a missing file makes the
        /// FileStream constructor throw, and that exception reaches the caller.
        /// </summary>
        public static Classes.XML.InputMaps.DRDataTransfer LoadInputMap()
        {
            var path = Path.Combine(VelbeNorInputMapsFolder, "DRDataInputMap.xml");

            //It is loaded from an xml exemple.
            var inputMap = new Classes.XML.InputMaps.DRDataTransfer();
            var serializer = new XmlSerializer(typeof(Classes.XML.InputMaps.DRDataTransfer));
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                inputMap = (Classes.XML.InputMaps.DRDataTransfer)serializer.Deserialize(stream);
            }

            return inputMap;
        }
        /// <summary>
        /// Adds an allow-Read rule for Everyone (the World SID) so other processes and users can
        /// pick the file up. Inheritance flags only take effect on directories; on a file path they
        /// have no effect. Windows ACLs have no meaning elsewhere, where nothing is done.
        /// </summary>
        private static void GrantReadAccess(string fullPath)
        {
            if (!OperatingSystem.IsWindows()) return;
            log.Info("Grant read access to file '{0}'", fullPath);
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Read, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            // The rule only takes effect once SetAccessControl writes the modified descriptor
            // back; AddAccessRule changes just the in-memory copy.
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// Serialises data to a new XML file in the temp subfolder and returns its full path. The
        /// name is fileId, a dash and a local timestamp down to ten-thousandths of a second: fileId
        /// 'ORD1' at 14:03:22.1234 gives 'ORD1-&lt;date&gt;_1403221234.xml'.
        /// </summary>
        public static string WriteXMLInputFile(DRDataTransfer data, string fileId)
        {
            // Path.GetTempPath ends with a directory separator, so plain concatenation yields a
            // subfolder of the temp directory.
            string path = Path.GetTempPath();
            //Part below is just to check that it does not exist.
            WindowsUserTempFolder = $"{path}VelbeNorInput_temp_folder";

            // Directory.CreateDirectory does nothing for an existing folder, so this check only
            // decides whether the creation is logged.
            if (!ZlpIOHelper.DirectoryExists(WindowsUserTempFolder))
            {
                log.Info("Create folder WindowsUserTempFolder='{0}'", WindowsUserTempFolder);
                Directory.CreateDirectory(WindowsUserTempFolder);
            }

            // Uniqueness rests on fileId plus this timestamp; FileMode.Create below replaces any
            // file that already has the same name.
            var fileName = $"{fileId}-{DateTime.Now.ToString("yyyyMMdd_HHmmssffff")}.xml";
            // The whole name, timestamp and extension included, is cleaned before it is joined to
            // the folder.
            fileName = fileName.MakeValidFileName();
            var fileFullPath = Path.Combine(WindowsUserTempFolder, fileName);

            log.Info("Generate XML file '{0}'", fileFullPath);
            #region Serialize and Write XML to file

            var stream = new FileStream(fileFullPath, FileMode.Create);
            var writer = new StreamWriter(stream, new UTF8Encoding());
            XmlSerializer ser = new XmlSerializer(typeof(DRDataTransfer));

            //blank namespace
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops XmlSerializer from adding its
            // default xsi and xsd declarations to the root element.
            ns.Add("", "");
            var settings = new XmlWriterSettings();
            // Indented output using the platform newline; ConformanceLevel.Document requires
            // exactly one root element.
            settings.NewLineChars = Environment.NewLine;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Indent = true;

            using (XmlWriter wri = XmlWriter.Create(stream, settings))
            {
                // Leaving the using block disposes the XmlWriter, which flushes all XML into the
                // stream; the stream itself stays open because CloseOutput is false by default.
                ser.Serialize(new XmlWriterEE(wri), data, ns);
            }

            // Closing the StreamWriter closes the FileStream it wraps; the writer receives no text
            // of its own, since the XML went straight to the stream.
            writer.Close();

            // Access is granted after the stream is closed, when the file is complete on disk.
            GrantReadAccess(fileFullPath);

            #endregion

            return fileFullPath;
        }
        /// <summary>
        /// Walks a dot-separated path by reflection, one public property per segment, and returns
        /// the last value read; currentProp ends as the last PropertyInfo found. For
        /// 'Order.Customer.Name' it reads model.Order, then its Customer, then that object's Name.
        /// A null step or an unknown name throws a bare Exception, which the callers catch to try
        /// other ways of resolving the string.
        /// </summary>
        private static object _internal_getProperty(object model, string path, out PropertyInfo currentProp)
        {
            var props = path.Split('.');
            object modelResult = model;
            currentProp = null;
            foreach (string prop in props)
            {
                // Checked before each segment, so a null model throws at once while a null final
                // value is returned as is.
                if (modelResult == null)
                {
                    throw new Exception();
                }
                var propInfo = modelResult.GetType().GetProperty(prop);
                currentProp = propInfo;
                if (propInfo == null)
                {
                    throw new Exception();
                }
                modelResult = propInfo.GetValue(modelResult);
            }
            return modelResult;
        }
        /// <summary>
        /// Splits at colons into path and format and then resolves the path:
        /// 'Order.Date:yyyy-MM-dd' gives path 'Order.Date' and format 'yyyy-MM-dd'. Only the first
        /// two pieces are used, so 'T.Time:HH:mm' yields format 'HH'.
        /// </summary>
        private static object GetPropertyValue(object model, string pathAndFormat, out string format)
        {
            PropertyInfo currentProp;
            string path = null;
            var splitted = pathAndFormat.Split(':');
            if (splitted != null && splitted.Length > 1)
            {
                path = splitted[0];
                format = splitted[1];
            }
            else
            {
                path = pathAndFormat;
                format = null;
            }

            return _internal_getProperty(model, path, out currentProp);
        }

        /// <summary>
        /// Returns the items of the enumerable found at path as an object array. The model is tried
        /// first and the variables second; the result is null when neither gives an IEnumerable.
        /// </summary>
        private static object[] GetPropertyArrayValues(object model, string path, Dictionary<string, object> variables)
        {
            object modelResult;
            IEnumerable ienumerable;
            try
            {
                PropertyInfo currentProp;
                modelResult = _internal_getProperty(model, path, out currentProp);

                log.Debug("-------- Type = " + currentProp.PropertyType.ToString());
                log.Debug("-------- IsArray = " + currentProp.PropertyType.IsArray.ToString());
                log.Debug("-------- IsGenericType = " + currentProp.PropertyType.IsGenericType.ToString());

                // The property type must be generic: for arrays or string, GetGenericArguments()
                // is empty and indexing it throws, which sends the lookup through the catch to the
                // variables.
                var generic = currentProp.PropertyType.GetGenericArguments()[0];

                log.Debug("-------- Type of collection = " + generic.ToString());

                ienumerable = modelResult as IEnumerable;
                if (ienumerable == null)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                modelResult = null;
                ienumerable = null;
            }

            // Reached only when the model route failed; a path such as 'line.Items' then resolves
            // through a loop variable bound by CreateFromMap.
            if (modelResult == null)
            {
                try
                {
                    string format;
                    modelResult = GetVariableValue(path, variables, out format);
                    log.Debug("-------- found in variables !! path = " + path);
                    ienumerable = modelResult as IEnumerable;
                    if (ienumerable == null)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    modelResult = null;
                    ienumerable = null;
                }
            }

            object[] arr = null;
            // The sequence is enumerated twice, once to size the array and once to fill it, so it
            // must yield the same items both times.
            if (ienumerable != null)
            {
                int count = 0;
                foreach (var item in ienumerable)
                {
                    count++;
                }

                arr = new object[count];

                count = 0;
                foreach (var item in ienumerable)
                {
                    arr[count++] = item;
                }
            }


            return arr;
        }

        /// <summary>
        /// Returns the first item of any enumerable. A null value, a non-enumerable value or an
        /// empty sequence gives null; a string yields its first char.
        /// </summary>
        public static object GetFirstElementInArray(object arrayValue)
        {
            if (arrayValue != null)
            {
                IEnumerable enumerable = arrayValue as IEnumerable;
                if (enumerable != null)
                {
                    foreach (object current in enumerable)
                    {
                        return current;
                    }

                }
            }

            return null;
        }



        /// <summary>
        /// True when the property carries XmlAttributeAttribute and so maps to an XML attribute
        /// rather than a child element; inherited attributes are not searched.
        /// </summary>
        public static bool IsXMLNodeAttribute(PropertyInfo p)
        {
            var attributes = p.GetCustomAttributes(typeof(XmlAttributeAttribute), false);
            return (attributes.Length > 0);
        }

        /// <summary>
        /// Looks for a public property named ForEach that is serialised as an XML attribute and
        /// returns its string value; a ForEach property without XmlAttribute is ignored.
        /// CreateFromMap checks the value's 'var:path' shape.
        /// </summary>
        public static bool GetForeachNodeAttribute(object o, out string foreachString)
        {
            var foreachAttr = o.GetType().GetProperty("ForEach");
            if (foreachAttr != null)
            {
                bool isNodAttr = IsXMLNodeAttribute(foreachAttr);
                if (isNodAttr)
                {
                    foreachString = (string)foreachAttr.GetValue(o);
                    return true;
                }
            }

            foreachString = null;
            return false;
        }

        /// <summary>
        /// Takes the first public property without XmlAttribute, in the order GetProperties returns
        /// them, as the map node's child element.
        /// </summary>
        public static bool GetFirstChildNode(object o, out PropertyInfo child)
        {
            var properties = o.GetType().GetProperties();
            if (properties != null)
            {
                foreach (var p in properties)
                {
                    if (!IsXMLNodeAttribute(p))
                    {
                        child = p;
                        return true;
                    }
                }
            }

            child = null;
            return false;
        }

        /// <summary>
        /// Formats a value through its own ToString. With a format it calls ToString(string,
        /// IFormatProvider) with the invariant culture; otherwise it calls the parameterless
        /// ToString. A decimal 1234.5 with 'N2' gives '1,234.50', and bool true gives 'True', which
        /// is then lowered to 'true'. A null obj throws here, which callers use to fall back to
        /// variables.
        /// </summary>
        public static string InvokeToStringMethodOnObject(object obj, string format)
        {
            Type objType = obj.GetType();
            var types = format != null ? new[] { format.GetType(), typeof(IFormatProvider) } : Type.EmptyTypes;
            object[] parameters = format != null ? new object[] { format, CultureInfo.InvariantCulture } : new object[] { };

            // A type with no ToString(string, IFormatProvider) overload, string among them, gets
            // null here, and Invoke on null throws NullReferenceException when a format was given.
            MethodInfo method = objType.GetMethod("ToString", types);

            string stringPropertyValue = (string)method.Invoke(obj, parameters);

            bool boolValue;
            // Any result that parses as a boolean is lowered, so 'True' and 'FALSE' become 'true'
            // and 'false', the form XML schema booleans take.
            if (Boolean.TryParse(stringPropertyValue, out boolValue))
            {
                stringPropertyValue = stringPropertyValue.ToLower();
            }

            return stringPropertyValue;
        }
        /// <summary>
        /// Resolves 'name' or 'name.prop.path' against the variables. The first segment picks the
        /// variable, and the rest is read by reflection with an optional ':format'. With
        /// 'item.Price:0.00' the split gives item and 'Price:0' plus '00', the join restores
        /// 'Price:0.00', and that yields property Price with format '0.00'.
        /// </summary>
        public static object GetVariableValue(string path, Dictionary<string, object> variables, out string format)
        {
            log.Debug("----- GetVariableValue path='{0}'", path);
            var splitted = path.Split('.');
            format = null;

            string varName;
            string propertyPath;
            if (splitted.Length > 1)
            {
                varName = splitted[0];
                propertyPath = string.Join(".", splitted.Skip(1).ToArray());
            }
            else
            {
                varName = splitted[0];
                propertyPath = null;
            }

            object objValue;
            if (variables.TryGetValue(varName, out objValue))
            {
                log.Debug("----- GetVariableValue objVal='{0}'", objValue.GetType().ToString());
                if (objValue != null && propertyPath != null)
                {
                    object result;
                    try
                    {
                        // A failed property read becomes null instead of an exception, so a bad
                        // path after a valid variable name returns null.
                        result = GetPropertyValue(objValue, propertyPath, out format);
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                    return result;
                }
                else
                {
                    return objValue;
                }
            }
            else
            {
                log.Debug("--> not a variable name or valid path = " + path);
                // Names that are not variables may be literals. A leading '=' marks a constant, so
                // '=ABC' yields 'ABC', and TrimStart removes every leading '=', turning '==1' into
                // '1'. Anything else yields null.
                if (path.StartsWith("="))
                {
                    return path.TrimStart('=');
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Resolves through GetVariableValue and formats with any ':format' found there; a null
        /// value stays null.
        /// </summary>
        public static string GetVariableValueAsString(string path, Dictionary<string, object> variables)
        {
            string format;
            var objVal = GetVariableValue(path, variables, out format);
            if (objVal != null)
            {
                return InvokeToStringMethodOnObject(objVal, format);
            }
            return null;
        }

        /// <summary>
        /// Builds one objType instance from a map node that has no ForEach, matching each public
        /// map property by name to a property of objType. Arrays are rebuilt element by element.
        /// Types from the map's own assembly are built recursively and set to null when all their
        /// properties are null. Other properties are leaf strings resolved into text. Any
        /// DynaComments are then turned into comment objects and placed in front of the existing
        /// Comments.
        /// </summary>
        public static object internal_createFromMap_iterateXmlNodeChildrenAndNodeAttributes(Type objType, object model, object objMap, Dictionary<string, object> variables, int indent)
        {
            // indent only pads debug messages; it never changes the result.
            string indentStr = new string(' ', indent);

            #region ITERATE THROUGHT PROPRIETIES ON OBJMAP (XMLNODES+NODEATTRIBUTES)
            Type objMapType = objMap.GetType();
            log.Debug("----- objMapType = " + objMapType.ToString());
            var properties = objMapType.GetProperties();

            //NOW CREATE THE OBJECT
            object obj = Activator.CreateInstance(objType);

            foreach (var p in properties)
            {
                var propValue = p.GetValue(objMap, null);
                var propType = p.PropertyType;
                var isAttrib = IsXMLNodeAttribute(p);

                // Every map property needs a same-named property on objType; otherwise GetProperty
                // returns null and reading PropertyType throws.
                Type typeOnClass = objType.GetProperty(p.Name).PropertyType;
                // Each map array element is built with CreateFromMap into an array of objType's
                // element type, keeping indexes; a null map array sets the target to null.
                if (propType.IsArray)
                {
                    Array createdArr = null;

                    #region Create an array
                    if (propValue != null)
                    {
                        var arr = propValue as IList;
                        Type typeOfValue = typeOnClass.GetElementType();
                        createdArr = Array.CreateInstance(typeOfValue, arr.Count);

                        for (int i = 0; i < arr.Count; i++)
                        {
                            var item = arr[i];
                            log.Debug("{0}[{1}]:", p.Name, i);
                            var arrItemCreated = CreateFromMap(typeOfValue, model, item, variables, indent + 3);
                            createdArr.SetValue(arrItemCreated, i);
                        }
                    }
					#endregion

					objType.GetProperty(p.Name).SetValue(obj, createdArr);
                }
                else if (p.PropertyType.Assembly == objMapType.Assembly)
                {
                    log.Debug("{0}{1} {2}:", indentStr, p.PropertyType.ToString(), p.Name);
                    object newObj = CreateFromMap(typeOnClass, model, propValue, variables, indent + 2);
                    // A nested object whose public properties all read null becomes null, leaving
                    // the parent property unset; a value-type property is never null, so it keeps
                    // the object.
                    if (!IsAnyNotNull(newObj))
                    {
                        newObj = null;
                    }

                    objType.GetProperty(p.Name).SetValue(obj, newObj);
                }
                else
                {
                    log.Debug("{0}({1}){2} {3}: {4}",
                        indentStr,
                        isAttrib ? "attrib" : "",
                        p.PropertyType.ToString(),
                        p.Name, propValue);

                    // A null map value leaves the target property at its default.
                    if (propValue != null)
                    {
                        //Read value as a string. if there is not a variable by name "propAttrValue" then it will return the original prop value (the path).
                        string stringPropertyValue;
                        // The '$Dyna:' prefix marks a literal, so '$Dyna:Hello' gives 'Hello';
                        // Replace removes every occurrence of the prefix, not only the leading
                        // one.
                        if (propValue.ToString().StartsWith("$Dyna:"))
                        {
                            stringPropertyValue = propValue.ToString().Replace("$Dyna:", string.Empty);
                        }
                        else
                        {
                            // Other strings are tried as a model path first, then as a variable
                            // path or '=' constant. 'Customer.Name' reads model.Customer.Name.
                            // 'line.Qty:0.00' finds no 'line' on the model and uses the loop
                            // variable. If the fallback throws, the result is an empty string; an
                            // unknown name without '=' yields null.
                            try
                            {
                                //first try it as an object path!
                                string format;
                                var propValueObject = GetPropertyValue(model, (string)propValue, out format);

                                stringPropertyValue = InvokeToStringMethodOnObject(propValueObject, format);
                            }
                            catch (Exception)
                            {
                                //not possible to access by path... lets try variable names
                                try
                                {
                                    //if it is a constant string (not an xml path.... just an string constant).
                                    stringPropertyValue = GetVariableValueAsString((string)propValue, variables);
                                }
                                catch (Exception ex)
                                {
                                    stringPropertyValue = string.Empty;
                                }

                                log.Debug("--> read from var stringPropertyValue = '{0}'", stringPropertyValue);
                            }
                        }

                        PropertyInfo prop = objType.GetProperty(p.Name);
                        if (prop != null)
                        {
                            // Each resolved string is stripped of characters XML cannot carry
                            // before assignment, so leaf properties on objType must be of type
                            // string or SetValue throws.
                            prop.SetValue(obj, RemoveInvalidXMLChars(stringPropertyValue), null);
                        }
                        else
                        {
                            log.Debug("---- Cannot write property {0} on object {1}", prop.Name, objType.GetType());
                        }
                    }
                }
            }
            #endregion

            #region REMOVE EMPTY DYNA COMMENT


            // The comment type name comes from the built type: an object of type
            // DRDataTransferOrder looks for
            // CyroNor.VelbeNor.In.Classes.XML.DRDataTransferOrderComment in the CyroNor assembly.
            string commentName = obj.GetType().Name + "Comment";

            // DynaComments entries are copied field by field into new comment objects, internal
            // ones with empty text are dropped, and the rest go ahead of any existing Comments;
            // DynaComments is set to null in the branches below.
            var dynaComments = obj.GetType().GetProperty("DynaComments");
            if (dynaComments != null)
            {
                var commentsObj = dynaComments.GetValue(obj);

                if (commentsObj != null)
                {
                    List<object> listOfObjComments = new List<object>();

                    // DynaComments must hold an array; 'as Array' gives null for anything else,
                    // and Length would then throw.
                    Array dynaCommentsArray = commentsObj as Array;
                    if (dynaCommentsArray.Length > 0)
                    {
                        foreach (var item in dynaCommentsArray)
                        {
                            // A matching comment type must exist in the CyroNor assembly; a null
                            // type makes CreateInstance throw before the null check.
                            var newCommentObj = Activator.CreateInstance(Type.GetType($"CyroNor.VelbeNor.In.Classes.XML.{commentName}, CyroNor"));
                            if (newCommentObj != null)
                            {
                                // Source items must expose these nine properties by name, since
                                // both comment types are only known at run time; every value
                                // except CommentText is copied unchanged.
                                var commentTextObj = item.GetType().GetProperty("CommentText").GetValue(item);

                                var commentShowInCStr = item.GetType().GetProperty("ShowInConversionScheduling").GetValue(item);
                                var commentShowInCTStr = item.GetType().GetProperty("ShowInConversionTerminal").GetValue(item);
                                var commentShowInCorrSStr = item.GetType().GetProperty("ShowInCorrugatorScheduling").GetValue(item);
                                var commentShowInCorrTStr = item.GetType().GetProperty("ShowInCorrugatorTerminal").GetValue(item);
                                var commentShowInPalletStr = item.GetType().GetProperty("ShowOnPalletLabel").GetValue(item);
                                var commentShowInMatPrepStr = item.GetType().GetProperty("ShowInMaterialPreparation").GetValue(item);
                                var commentShowInShopTermStr = item.GetType().GetProperty("ShowInShopFloorTerminal").GetValue(item);
                                var commentShowInShipSStr = item.GetType().GetProperty("ShowInShippingScheduling").GetValue(item);
                                var commentShowInType = item.GetType().GetProperty("CommentType").GetValue(item);

                                newCommentObj.GetType().GetProperty("ShowInConversionScheduling").SetValue(newCommentObj, commentShowInCStr);
                                newCommentObj.GetType().GetProperty("ShowInConversionTerminal").SetValue(newCommentObj, commentShowInCTStr);
                                newCommentObj.GetType().GetProperty("ShowInCorrugatorScheduling").SetValue(newCommentObj, commentShowInCorrSStr);
                                newCommentObj.GetType().GetProperty("ShowInCorrugatorTerminal").SetValue(newCommentObj, commentShowInCorrTStr);
                                newCommentObj.GetType().GetProperty("ShowOnPalletLabel").SetValue(newCommentObj, commentShowInPalletStr);
                                newCommentObj.GetType().GetProperty("ShowInMaterialPreparation").SetValue(newCommentObj, commentShowInMatPrepStr);
                                newCommentObj.GetType().GetProperty("ShowInShopFloorTerminal").SetValue(newCommentObj, commentShowInShopTermStr);
                                newCommentObj.GetType().GetProperty("ShowInShippingScheduling").SetValue(newCommentObj, commentShowInShipSStr);
                                newCommentObj.GetType().GetProperty("CommentType").SetValue(newCommentObj, commentShowInType);

                                // Text is stripped of invalid XML characters; a null text stays
                                // null.
                                newCommentObj.GetType().GetProperty("CommentText").SetValue(newCommentObj, RemoveInvalidXMLChars(commentTextObj == null ? null : commentTextObj.ToString()));
                                //Check internal comment. Is comment text null or empty then do not add it.
                                if ((int.Parse(commentShowInType.ToString()) == 1))
                                {
                                    if (string.IsNullOrEmpty(RemoveInvalidXMLChars(commentTextObj == null ? null : commentTextObj.ToString())))
                                    {
                                        newCommentObj = null;
                                    }
                                }

                                if (newCommentObj != null)
                                {
                                    listOfObjComments.Add(newCommentObj);
                                }
                            }
                        }

                        // Kept comments come first, then the existing Comments in their old order:
                        // 2 new and 3 old give 5 entries, with the old ones at indexes 2 to 4.
                        if (listOfObjComments.Any())
                        {
                            //COMMENTS
                            var commentsArrProp = obj.GetType().GetProperty("Comments");
                            if (commentsArrProp != null)
                            {
                                var commentsArrObj = commentsArrProp.GetValue(obj);
                                if (commentsArrObj != null)
                                {
                                    //Create a new array now.
                                    var commentsArr = commentsArrObj as IList;

                                    // The new array's element type is the derived comment type, so
                                    // existing Comments entries must be assignable to it or
                                    // SetValue throws.
                                    Type typeCommentObjFromInputMap = Type.GetType($"CyroNor.VelbeNor.In.Classes.XML.{commentName}, CyroNor");


                                    int newArrayLength = commentsArr.Count + listOfObjComments.Count;

                                    Array comments = Array.CreateInstance(typeCommentObjFromInputMap, newArrayLength);

                                    for (int i = 0; i < listOfObjComments.Count; i++)
                                    {
                                        object item = listOfObjComments[i];
                                        comments.SetValue(item, i);
                                    }

                                    for (int i = listOfObjComments.Count; i < newArrayLength; i++)
                                    {
                                        var commentsArrItemPrev = commentsArr[i - listOfObjComments.Count];
                                        comments.SetValue(commentsArrItemPrev, i);
                                    }

                                    commentsArrProp.SetValue(obj, comments, null);
                                    dynaComments.SetValue(obj, null);


                                }
                                else
                                {
                                    // With no existing Comments, the array holds just the kept
                                    // comments.
                                    Type typeCommentObjFromInputMap = Type.GetType($"CyroNor.VelbeNor.In.Classes.XML.{commentName}, CyroNor");

                                    int newArrayLength = listOfObjComments.Count;

                                    Array comments = Array.CreateInstance(typeCommentObjFromInputMap, newArrayLength);

                                    for (int i = 0; i < listOfObjComments.Count; i++)
                                    {
                                        object item = listOfObjComments[i];
                                        comments.SetValue(item, i);
                                    }

                                    commentsArrProp.SetValue(obj, comments, null);
                                    dynaComments.SetValue(obj, null);
                                }
                            }
                        }
                        else
                        {
                            // Nothing was kept: DynaComments is cleared and Comments is left as it
                            // was.
                            dynaComments.SetValue(obj, null);
                        }
                    }
                }
            }

            #endregion

            return obj;

        }

        public static string RemoveInvalidXMLChars(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return _invalidXMLChars.Replace(text, "");
        }

        /// <summary>
        /// Matches a low surrogate with no high one before it, or a high surrogate with no low one
        /// after it. It also matches single code units: control chars other than tab, LF and CR,
        /// the range from DEL through U+009F, U+FEFF, U+FFFE and U+FFFF. Valid surrogate pairs are
        /// kept.
        /// </summary>
        private static Regex _invalidXMLChars = new Regex(
    @"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]",
    RegexOptions.Compiled);

        /// <summary>
        /// True when the object is non-null and at least one public property reads non-null; boxed
        /// value-type properties always count, so an object with any int property is never empty.
        /// </summary>
        private static bool IsAnyNotNull(object myObject)
        {
            if (myObject != null)
            {
                PropertyInfo[] properties = myObject.GetType().GetProperties();
                foreach (PropertyInfo pi in properties)
                {
                    var value = pi.GetValue(myObject);
                    if (value != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entry point for a map node and the target of all recursion; a null map gives null.
        /// Without ForEach the node becomes a single object. With 'var:path' the path is resolved
        /// on the model or variables, and the first item of the node's first child element serves
        /// as the template for every array item, built with var bound to the current item. Any
        /// other ForEach value throws.
        /// </summary>
        public static object CreateFromMap(Type objType, object model, object objMap, Dictionary<string, object> variables, int indent)
        {
            object obj = null;
            if (objMap != null)
            {
                string foreachString;
                bool result = GetForeachNodeAttribute(objMap, out foreachString);

                if (!result)
                {
                    obj = internal_createFromMap_iterateXmlNodeChildrenAndNodeAttributes(objType, model, objMap, variables, indent);
                }
                else if (foreachString.Contains(':'))
                {
                    //we are in an ARRAY!!!
                    var splitted = foreachString.Split(':');

                    string varName = splitted[0].Trim();
                    log.Debug("---- varName=" + varName);

                    // The loop variable name must be new; a name already bound by an outer ForEach
                    // throws, so nested loops need distinct names.
                    if (variables.ContainsKey(varName))
                    {
                        throw new Exception();
                    }

                    var objMapForeachProperty = objMap;

                    //NO OBTENER POR NAME SI NO UNA POR UNA HASTA ENCONTRAR UNA QUE SEA DE TIPO NODE.
                    PropertyInfo childNodeProp;
                    bool foundChildNodeProp = GetFirstChildNode(objMapForeachProperty, out childNodeProp);

                    if (foundChildNodeProp)
                    {
                        var childNode = childNodeProp.GetValue(objMapForeachProperty);
                        log.Debug("=====> childNodeProp name =" + childNodeProp.Name);
                        log.Debug("=====> objMap type =" + objMap.GetType().ToString());
                        log.Debug("=====> obj type =" + objType.ToString());

                        string childNodeType = childNode.GetType().ToString();

                        log.Debug("----- childNodeName =" + childNodeProp.Name);
                        log.Debug("----- childNodeType =" + childNodeType);
                        // Only the text between the first and second colons is the collection
                        // path, trimmed, so 'line : Items' gives variable 'line' and path 'Items'.
                        var arrayPropertyNameInModel = splitted[1].Trim();

                        log.Debug("----- arrayPropertyNameInModel=" + arrayPropertyNameInModel);

                        object[] itemsFromModel = GetPropertyArrayValues(model, arrayPropertyNameInModel, variables);
                        // A null or empty collection leaves obj null, so the target property ends
                        // up null rather than an empty array.
                        if (itemsFromModel != null && itemsFromModel.Length > 0)
                        {
                            variables.Add(varName, null);

                            var firstElementInInputMap = GetFirstElementInArray(childNode);
                            if (firstElementInInputMap != null)
                            {
                                log.Debug("----- firstElementInInputMap = " + firstElementInInputMap.GetType().ToString());

                                // objType must be an array type here, and its element type is used
                                // for the result: 3 model items give a 3-element array built from
                                // one template.
                                Type itemToBeWrittenType = objType.GetElementType();
                                log.Debug("--------- itemToBeWrittenType = " + itemToBeWrittenType.ToString());

                                int i = 0;
                                Array arrayToBeReturned = Array.CreateInstance(itemToBeWrittenType, itemsFromModel.Length);
                                foreach (var item in itemsFromModel)
                                {
                                    // Rebinding the same key on each pass lets template paths like
                                    // 'line.Qty' read the current item; the recursion shares this
                                    // dictionary, so deeper nodes see the binding too.
                                    variables[varName] = item;
                                    arrayToBeReturned.SetValue(CreateFromMap(itemToBeWrittenType, model, firstElementInInputMap, variables, indent + 2), i);
                                    i++;
                                }

                                // Removing the binding after the loop frees the name for sibling
                                // ForEach nodes.
                                variables.Remove(varName);
                                obj = arrayToBeReturned;
                            }
                            else
                            {
                                log.Debug("----- firstElementInInputMap is null. arrayPropertyNameInModel=" + arrayPropertyNameInModel);
                            }

                        }
                        else
                        {
                            log.Debug("----- itemsFromModel is null or empty: " + foreachString);
                        }
                    }
                    else
                    {
                        log.Debug("----- foreach with no child: " + foreachString);
                    }
                }
                else
                {
                    // A ForEach value with no colon is rejected.
                    throw new Exception();
                }
            }

            return obj;
        }

        /// <summary>
        /// Resolves the target type from entityName, so 'Order' gives
        /// CyroNor.VelbeNor.In.Classes.XML.DRDataTransferOrder in assembly CyroNor, then builds it
        /// with a fresh variables dictionary. An unknown name gives a null type, which throws once
        /// it is used.
        /// </summary>
        public static object GenerateInputXML(object inputMap, object model, string entityName)
        {
            Type objType = Type.GetType($"CyroNor.VelbeNor.In.Classes.XML.DRDataTransfer{entityName}, CyroNor");
            log.Debug("===== objType?.Name = " + objType?.ToString());
            var variables = new Dictionary<string, object>();
            object obj = CreateFromMap(objType, model, inputMap, variables, 1);
            return obj;
        }

        /// <summary>
        /// Merges extra persFields into the article, then drops entries that IsNullOrEmpty reports
        /// as empty, leaving PersFields null rather than an empty array. Union puts the passed
        /// fields first and drops duplicates by the element type's equality.
        /// </summary>
        public static void SanitizePersFiledsToArticleXML(DRDataTransferArticle dRDataTransferArticle, IEnumerable<DRDataTransferArticlePersField> persFields = null)
        {
            if ((persFields != null) && (persFields.Any()))
            {
                if (dRDataTransferArticle.PersFields == null)
                    dRDataTransferArticle.PersFields = persFields.ToArray();
                else
                    dRDataTransferArticle.PersFields = persFields.Union(dRDataTransferArticle.PersFields).ToArray();
            }

            if (dRDataTransferArticle.PersFields != null)
            {
                // Except is a set operation, so besides removing empty entries it drops repeated
                // equal entries, keeping first-occurrence order.
                dRDataTransferArticle.PersFields = dRDataTransferArticle.PersFields
              .Except(dRDataTransferArticle.PersFields.Where(x => x.FieldValue.IsNullOrEmpty())).ToArray();

                if (!dRDataTransferArticle.PersFields.Any())
                    dRDataTransferArticle.PersFields = null;
            }

        }
        /// <summary>
        /// Same cleanup as for articles, without merging: empty and repeated entries are dropped
        /// and an empty result becomes null.
        /// </summary>
        public static void SanitizePersFiledsToOrderXML(DRDataTransferOrder dRDataTransferOrder)
        {
            if (dRDataTransferOrder.PersFields != null)
            {
                dRDataTransferOrder.PersFields = dRDataTransferOrder.PersFields
              .Except(dRDataTransferOrder.PersFields.Where(x => x.FieldValue.IsNullOrEmpty())).ToArray();

                if (!dRDataTransferOrder.PersFields.Any())
                    dRDataTransferOrder.PersFields = null;
            }
        }
        /// <summary>
        /// Writes a single plain-text file. When PcTopp is ready, the file goes to its output
        /// folder named just by the cleaned fileId, otherwise to the temp folder with a timestamped
        /// name. Returns the path written.
        /// </summary>
        public static string GenerateInputText(string fileId, PlainTextFile plainTextFile)
        {
            string path = Path.GetTempPath();
            //Part below is just to check that it does not exist.
            WindowsUserTempFolder = $"{path}VelbeNorInput_temp_folder";

            // The temp folder is created even when the file ends up in the PcTopp output folder.
            if (!ZlpIOHelper.DirectoryExists(WindowsUserTempFolder))
            {
                log.Info("Create folder WindowsUserTempFolder='{0}'", WindowsUserTempFolder);
                ZlpIOHelper.CreateDirectory(WindowsUserTempFolder);
            }


            // This temp name is not passed through MakeValidFileName, so fileId must already be
            // valid as part of a file name here.
            var fileName = $"{fileId}-{DateTime.Now.ToString("yyyyMMdd_HHmmssffff")}.txt";
            var fileFullPath = Path.Combine(WindowsUserTempFolder, fileName);

            log.Info("Generate text file '{0}'", fileFullPath);

            // When ready, the name has no timestamp and no extension, so the same fileId targets
            // the same file in OutPath.
            if (PcToppManager.IsReady())
            {
                fileFullPath = fileId.MakeValidFileName();
                fileFullPath = Path.Combine(PcToppManager.OutPath, fileFullPath);
            }

            plainTextFile.Write(fileFullPath);
            // ACLs are applied to whichever of the two paths was written.
            GrantReadAccess(fileFullPath);

            return fileFullPath;
        }

        /// <summary>
        /// Makes the same path choice as the single-file overload, but PlainTextFile.WriteAll
        /// writes all of plainTextFiles to that one path.
        /// </summary>
        public static string GenerateInputText(string fileId, List<PlainTextFile> plainTextFiles)
        {
            string path = Path.GetTempPath();
            //Part below is just to check that it does not exist.
            WindowsUserTempFolder = $"{path}VelbeNorInput_temp_folder";

            if (!ZlpIOHelper.DirectoryExists(WindowsUserTempFolder))
            {
                log.Info("Create folder WindowsUserTempFolder='{0}'", WindowsUserTempFolder);
                ZlpIOHelper.CreateDirectory(WindowsUserTempFolder);
            }


            var fileName = $"{fileId}-{DateTime.Now.ToString("yyyyMMdd_HHmmssffff")}.txt";
            var fileFullPath = Path.Combine(WindowsUserTempFolder, fileName);

            log.Info("Generate text file '{0}'", fileFullPath);


            if (PcToppManager.IsReady())
            {
                // As in the single-file overload, only this ready-path name is cleaned.
                fileFullPath = fileId.MakeValidFileName();
                fileFullPath = Path.Combine(PcToppManager.OutPath, fileFullPath);
            }

            PlainTextFile.WriteAll(fileFullPath, plainTextFiles);

            GrantReadAccess(fileFullPath);
            return fileFullPath;
        }

        #endregion Methods
    }
}
