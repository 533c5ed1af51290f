/*
 * Scans a project's code model for LINQ to SQL and Entity Framework entity classes, generates
 * optional/required interfaces for their scalar properties, and adds the generated file to the
 * project. GenerateOptionalRequired sets up the shared static output pane and status bar, then
 * walks namespaces recursively through EnumerateEntityClasses. That method hands each entity class
 * to EnumerateMembers, which feeds the class's properties into an InterfaceGenerator. A property
 * counts as optional when it is nullable or database-generated, otherwise as required, and code is
 * emitted as C# or VB depending on the project's language.
 */
using System;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;

namespace DradeTec
{
    internal static class OptionalRequired
    {
        /// <summary>
        /// Numbers each run's output pane so every run gets a fresh one; it starts at 1 and grows
        /// for the life of the process.
        /// </summary>
        private static int _interfaceGenCount = 1;
        /// <summary>
        /// _output and _status are static because the enumeration helpers write to them, so they
        /// must be set before EnumerateEntityClasses runs.
        /// </summary>
        private static EnvDTE.OutputWindowPane _output = null;
        private static EnvDTE.StatusBar _status = null;


        internal static void GenerateOptionalRequired(DTE2 applicationObject, Document document)
        {
            // The wait cursor is cleared in finally, even when generation fails or there is no
            // project.
            Application.UseWaitCursor = true;

            _output = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML/EDMX Tools Interface Generator #" + _interfaceGenCount.ToString());
            applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
            _output.Activate();
            _interfaceGenCount++;
            _status = applicationObject.StatusBar;

            try
            {
                ProjectItem projItem = document.ProjectItem;
                Project proj = projItem.ContainingProject;
                string fileName = document.FullName;

                // Returning here still runs the finally block, which resets the status bar and
                // cursor.
                if (proj == null)
                {
                    _output.OutputString("No current project.\r\n"); return;
                }

                CodeModel codeModel = proj.CodeModel;
                string fileCodeModelLanguage = codeModel.Language;

                _output.OutputString("Generating optional/required interfaces + interface accessor properties for entity classes in " + proj.Name + "\r\n");
                
                string codeLanguage = fileCodeModelLanguage;
                // The output file sits next to the model: its full path, then
                // ".EntityClasses.IRequiredIOptional", then the extension GetLanguageExtension
                // returns.
                string generatedFileName = fileName + ".EntityClasses.IRequiredIOptional" + CodeLanguage.GetLanguageExtension(codeLanguage);

                InterfaceGenerator gen = new InterfaceGenerator();
                StatusBarExt.SetProgress(_status, true, "Processing entity classes...", 0, 100);
                // The top-level call passes a null namespace; nested namespaces pass their full
                // names as the recursion goes down.
                int classCount = EnumerateEntityClasses(codeModel.CodeElements, gen, null, fileCodeModelLanguage);
                _output.OutputString("Generated optional/required interfaces for " + classCount.ToString() + " classes.\r\n");
                StatusBarExt.SetProgress(_status, true, "Generating code...", classCount, classCount + 1);

                // Only C# and VB are handled; any other language throws, the catch below reports
                // it in the output pane, and nothing is added to the project.
                if (codeLanguage == EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp)
                {
                    gen.GenerateCSCode(generatedFileName);
                }
                else if (codeLanguage == EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB)
                {
                    gen.GenerateVBCode(generatedFileName);
                }
                else
                {
                    throw new Exception("Unsupported code language.");
                }

                // Reached only after code generation returned without an exception.
                proj.ProjectItems.AddFromFile(generatedFileName);

                _output.OutputString("Processing finished.\r\n");

            }
            catch (Exception x)
            {
                _output.OutputString("Interface generation failed due to exception: " + x.ToString() + "\r\n");
            }
            finally
            {
                _status.Text = "";
                StatusBarExt.SetProgress(_status, false, "", 0, 0);
                applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();

                if (_output != null)
                {
                    _output.Activate();
                }
                Application.UseWaitCursor = false;
            }
        }


        /// <summary>
        /// These progress counters are shared across recursion levels. _classCount is taken once,
        /// from the first collection where a class is found, and twice that value is passed as the
        /// total; both counters keep their values into later runs.
        /// </summary>
        private static int _classCount = 0;
        private static int _classNumber = 0;
        /// <summary>
        /// Returns how many entity classes, or entity parts of partial classes, were handed to
        /// EnumerateMembers in this collection and in all namespaces below it.
        /// </summary>
        private static int EnumerateEntityClasses(CodeElements codeElements,
            InterfaceGenerator interfaceGen, string containingNamespace, string codeLanguage)
        {
            int numberOfGeneratedClasses = 0;
            int elementCount = 0;

            foreach (CodeElement element in codeElements)
            {
                if (element.Kind == vsCMElement.vsCMElementClass)
                {
                    if (_classCount == 0)
                    {
                        _classCount = codeElements.Count;
                    }
                    _classNumber++;
                    StatusBarExt.SetProgress(_status, true, _status.Text, _classNumber, _classCount * 2);

                    CodeClass2 codeClass = (CodeClass2)element;
                    // For a partial class, every part from PartialClasses is tested, so the entity
                    // attribute is found on whichever part carries it; each matching part is
                    // processed and counted.
                    if (codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass)
                    {
                        foreach (CodeClass2 partialClass in codeClass.PartialClasses)
                        {
                            if (partialClass.IsEntityClass())
                            {
                                if (elementCount == 0)
                                {
                                    elementCount = codeElements.Count;
                                }
                                numberOfGeneratedClasses++;
                                EnumerateMembers(partialClass, interfaceGen, containingNamespace, codeLanguage);
                                _output.OutputString("Generated optional/required interfaces for " + containingNamespace + "." + partialClass.Name + "\r\n");
                            }
                        }
                    }
                    else
                    {
                        if (codeClass.IsEntityClass())
                        {
                            if (elementCount == 0)
                            {
                                elementCount = codeElements.Count;
                            }
                            numberOfGeneratedClasses++;
                            EnumerateMembers(codeClass, interfaceGen, containingNamespace, codeLanguage);
                            _output.OutputString("Generated optional/required interfaces for " + containingNamespace + "." + codeClass.Name + "\r\n");

                        }
                    }
                    // Progress here is local to this collection: generated count against the
                    // collection size, or one past the count when more were generated than there
                    // are elements. For example, 3 elements with 5 generated passes 5 and 6.
                    if (elementCount > 0 && numberOfGeneratedClasses > 0)
                    {
                        StatusBarExt.SetProgress(_status, true, _status.Text, numberOfGeneratedClasses, elementCount > numberOfGeneratedClasses ? elementCount : numberOfGeneratedClasses + 1);
                    }
                }
                else if (element.Kind == vsCMElement.vsCMElementNamespace)
                {
                    CodeNamespace ns = (CodeNamespace)element;
                    // Recurses into the namespace, adds its count, and releases the namespace COM
                    // object once its members are done.
                    numberOfGeneratedClasses = numberOfGeneratedClasses + EnumerateEntityClasses(ns.Members, interfaceGen, ns.FullName, codeLanguage);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ns);
                }
            }
            return numberOfGeneratedClasses;
        }

        private static void EnumerateMembers(CodeClass2 codeClass, InterfaceGenerator interfaceGen, string containingNamespace, string codeLanguage)
        {
            // The base is Object when nothing is inherited, otherwise the first base (code model
            // collections are 1-based). A null result skips the class.
            OptionalRequiredInterfaceClass gc = interfaceGen.Namespaces(containingNamespace)
                .AddClass(codeClass.Name,
                    codeClass.Bases.Count == 0
                    ? typeof(Object).FullName : codeClass.Bases.Item(1).FullName);

            if (gc != null)
            {
                foreach (CodeElement2 member in codeClass.Members)
                {
                    if (member.Kind == vsCMElement.vsCMElementProperty) // For a class property
                    {
                        CodeProperty property = (CodeProperty)member;
                        if (property.IsScalarMember())
                        {
                            // The third argument marks the member optional; the same test picks
                            // the VB interface below, so both stay consistent.
                            gc.AddMember(property.Name, property.CodeDomTypeReference(),
                                property.IsNullableMember() || property.IsAutoGenerated());

                            // Only VB also gets interface properties through AddInterfaceProperty;
                            // for C# the generator receives members only.
                            if (codeLanguage == EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB)
                            {
                                string containedInterfaceName = property.IsNullableMember() || property.IsAutoGenerated()
                                    ? gc.OptionalInterfaceName : gc.RequiredInterfaceName;

                                gc.AddInterfaceProperty(property.Name, containedInterfaceName, property.CodeDomTypeReference());
                            }
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(property);
                    }
                }
                // Called once per class, after all its members have been added.
                gc.ValidateAndComplete();
            }
        }

        /// <summary>
        /// Arrays map to their element type plus rank; for example, a System.Byte[] property gives
        /// CodeTypeReference("System.Byte", 1), while other types use their full name.
        /// </summary>
        static private System.CodeDom.CodeTypeReference CodeDomTypeReference(this CodeProperty property)
        {
            System.CodeDom.CodeTypeReference typeReference = null;
            if (property.Type.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
            {
                typeReference = new System.CodeDom.CodeTypeReference(property.Type.AsFullName);
            }
            else
            {
                typeReference = new System.CodeDom.CodeTypeReference(property.Type.ElementType.AsFullName, property.Type.Rank);
            }
            return typeReference;
        }

        /// <summary>
        /// Returns true when the class carries the LINQ to SQL TableAttribute or the Entity
        /// Framework EdmEntityTypeAttribute, compared by full name.
        /// </summary>
        static private bool IsEntityClass(this CodeClass2 codeClass)
        {
            bool retVal = false;
            foreach (CodeAttribute2 attribute in codeClass.Attributes)
            {
                if (attribute.FullName == "System.Data.Linq.Mapping.TableAttribute" || attribute.FullName == "System.Data.Objects.DataClasses.EdmEntityTypeAttribute")
                {
                    retVal = true;
                    break;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(attribute);
            }
            return retVal;
        }

        static private bool IsScalarMember(this CodeProperty property)
        {
            bool retVal = false;
            foreach (CodeAttribute2 attribute in property.Attributes)
            {
                // When FullName is null, falls back to matching the short names Column and
                // EdmScalarProperty.
                if (attribute.FullName == "System.Data.Linq.Mapping.ColumnAttribute" || (attribute.FullName == null && attribute.Name == "Column")
                    || attribute.FullName == "System.Data.Objects.DataClasses.EdmScalarPropertyAttribute" || (attribute.FullName == null && attribute.Name == "EdmScalarProperty"))
                {
                    retVal = true;
                    break;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(attribute);
            }
            return retVal;
        }

        /// <summary>
        /// System.Nullable types are nullable. The listed types and an empty type name count as
        /// nullable unless a Column or EdmScalarProperty argument named CanBeNull or IsNullable is
        /// false, and every other type counts as non-nullable. For example, a System.String with
        /// CanBeNull=false gives false, and a System.Int32 gives false without looking at
        /// attributes.
        /// </summary>
        private static bool IsNullableMember(this CodeProperty property)
        {
            if (property.Type.AsFullName.StartsWith("System.Nullable"))
            {
                return true;
            }

            switch (property.Type.AsFullName)
            {
                case "System.String":
                case "System.Data.Linq.Binary":
                case "System.Xml.Linq.XElement":
                case "System.Object":
                case "System.Char":
                case "System.DateTimeOffset":
                case "":
                    bool propertyIsNullable = true;
                    foreach (CodeAttribute2 attribute in property.Attributes)
                    {
                        if (attribute.FullName == "System.Data.Linq.Mapping.ColumnAttribute" || attribute.FullName == "System.Data.Objects.DataClasses.EdmScalarPropertyAttribute")
                        {
                            foreach (CodeAttributeArgument argument in attribute.Arguments)
                            {
                                if (argument.Name == "CanBeNull" || argument.Name == "IsNullable")
                                {
                                    // Boolean.Parse ignores case, so both False and false are
                                    // accepted; a value that is not literally true or false
                                    // throws.
                                    propertyIsNullable = System.Boolean.Parse(argument.Value);
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(argument);
                            }
                            // A false result stops the scan, so once any attribute says the
                            // property is not nullable the result stays false; a true result keeps
                            // checking further attributes.
                            if (!propertyIsNullable)
                            {
                                break;
                            }
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(attribute);
                    }
                    return propertyIsNullable;

                default:
                    return false;
            }

        }

        private static bool IsAutoGenerated(this CodeProperty property)
        {
            bool retVal = false;
            foreach (CodeAttribute2 attribute in property.Attributes)
            {
                if (attribute.FullName == "System.Data.Linq.Mapping.ColumnAttribute")
                {
                    foreach (CodeAttributeArgument argument in attribute.Arguments)
                    {
                        if (argument.Name == "IsDbGenerated")
                        {
                            retVal = Boolean.Parse(argument.Value);
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(argument);
                    }
                    if (retVal)
                    {
                        break;
                    }

                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(attribute);
            }
            return retVal;
        }
    }
}
