using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ResXFileClassGeneratorROS
{
	class Program
	{
        static void Main(string[] args)
		{
            try
            {
                String[] sourceFiles = null;
                String targetFile = null;

                if (args.Length == 2)
                {
                    sourceFiles = (String.IsNullOrWhiteSpace(args[0]) ? null : args[0].Split(','));
                    targetFile = args[1];
                }

                if (args.Length == 1 && args[0] != "/?")
                {
                    sourceFiles = (String.IsNullOrWhiteSpace(args[0]) ? null : args[0].Split(','));
                    targetFile = null;
                }

                String sourceFile = (sourceFiles != null && sourceFiles.Length > 0 ? sourceFiles[0] : null);
                if (!String.IsNullOrWhiteSpace(sourceFile))
                {
                    if (!File.Exists(sourceFile))
                    {
                        Console.WriteLine("ERROR: Primary source file '" + sourceFile + "' does not exist.");
                        sourceFile = null;
                    }
                }

                if (!String.IsNullOrWhiteSpace(sourceFile) && String.IsNullOrWhiteSpace(targetFile))
                {
                    String fileDir = Path.GetDirectoryName(sourceFile);
                    targetFile = (String.IsNullOrWhiteSpace(fileDir) ? "" : fileDir + Path.DirectorySeparatorChar) + Path.GetFileNameWithoutExtension(sourceFile) + ".cs";
                }

                if (!String.IsNullOrWhiteSpace(targetFile) && !File.Exists(targetFile))
                {
                    using (StreamWriter sw = File.CreateText(targetFile)) { sw.Close(); }
                    if (!File.Exists(targetFile))
                    {
                        Console.WriteLine("ERROR: Target file '" + targetFile + "' can't be created");
                        targetFile = null;
                    }
                }

                String targetNamespace = null;
                String targetClassName = null;
                if (!String.IsNullOrWhiteSpace(sourceFile))
                {
                    String[] fileNameParts = Path.GetFileNameWithoutExtension(sourceFile).Split('.');
                    if (fileNameParts.Length < 2)
                    {
                        Console.WriteLine("ERROR: Primary source file '" + sourceFile + "' does not define namespace and class name. Skip.");
                        sourceFile = null;
                    }

                    for (int i = 0; i < fileNameParts.Length - 1; i++)
                        targetNamespace = (i == 0 ? fileNameParts[i] : targetNamespace + "." + fileNameParts[i]);
                    targetClassName = fileNameParts[fileNameParts.Length - 1];
                }

                Boolean parseSucceeded = false;

                if (!String.IsNullOrWhiteSpace(sourceFile) && !String.IsNullOrWhiteSpace(targetFile) && !String.IsNullOrWhiteSpace(targetNamespace) && !String.IsNullOrWhiteSpace(targetClassName))
                {
                    parseSucceeded = true;
                    parseSucceeded &= Parse(sourceFile, null);  // null for primary language
                }

                String filenameForNameValidation = Path.GetFileNameWithoutExtension(sourceFile);
                for (int i = 1; sourceFiles != null && i < sourceFiles.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(sourceFiles[i]))
                    {
                        String sourceFileName = Path.GetFileNameWithoutExtension(sourceFiles[i]);
                        if (!sourceFileName.StartsWith(filenameForNameValidation))
                        {
                            Console.WriteLine("WARNING: Alternative source file " + (i - 1) + " '" + sourceFiles[i] + "' does not match the name constraints. Skip.");
                            sourceFiles[i] = null;
                            continue;
                        }

                        String sourceFileIetfLanguageTag = sourceFileName.Replace(filenameForNameValidation + ".", "");
                        if (String.IsNullOrWhiteSpace(sourceFileIetfLanguageTag))
                        {
                            Console.WriteLine("WARNING: Alternative source file " + (i - 1) + " '" + sourceFiles[i] + "' does not define the IETF language tag. Skip.");
                            sourceFiles[i] = null;
                            continue;
                        }

                        if (sourceFileIetfLanguageTag.Contains("."))
                        {
                            Console.WriteLine("WARNING: Alternative source file " + (i - 1) + " '" + sourceFiles[i] + "' defines invalid IETF language tag '" + sourceFileIetfLanguageTag + "'. Skip.");
                            sourceFiles[i] = null;
                            continue;
                        }

                        CultureInfo ci = null;
                        try { ci = new System.Globalization.CultureInfo(sourceFileIetfLanguageTag); } catch { }
                        if (ci == null)
                        {
                            Console.WriteLine("WARNING: Alternative source file " + (i - 1) + " '" + sourceFiles[i] + "' defines unknown IETF language tag '" + sourceFileIetfLanguageTag + "'. Skip.");
                            sourceFiles[i] = null;
                            continue;
                        }

                        if (File.Exists(sourceFiles[i]))
                            parseSucceeded &= Parse(sourceFiles[i], sourceFileIetfLanguageTag);
                    }

                    if (!String.IsNullOrWhiteSpace(sourceFiles[i]) && !File.Exists(sourceFiles[i]))
                    {
                        Console.WriteLine("WARNING: Alternative source file " + (i - 1) + " '" + sourceFiles[i] + "' does not exist. Skip.");
                        sourceFiles[i] = null;
                    }
                }

                if (parseSucceeded)
                {
                    Generate(targetNamespace, targetClassName, targetFile);
                    return;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("CRITICAL: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }

            Console.WriteLine("USAGE: ResXFileClassGeneratorROS source[,altScr[,...]][ target]");
            Console.WriteLine("   source: The primary language '*.resx' source file to generate a resource");
            Console.WriteLine("           class for. This source file name defines the namespace name and");
            Console.WriteLine("           class name of the generated resource class, e.g. '<namespace-name>.");
            Console.WriteLine("           <sub-namespace-name>.<class-name>.resx'.");
            Console.WriteLine("   altScr: The alternative language '*.resx' source file to add language");
            Console.WriteLine("           specific resources to the generated resource class. The alternative");
            Console.WriteLine("           language source file(s) is(are) optional and can be provided for");
            Console.WriteLine("           multiple alternative languages. The alternative language source");
            Console.WriteLine("           file name(s) must be equal to the primary language source file");
            Console.WriteLine("           name, supplemented by IETF language tag, e.g. '<namespace-name>.");
            Console.WriteLine("           <sub-namespace-name>.<class-name>.<IETF-language-tag>.resx'.");
            Console.WriteLine("   target: Optional. The '*.cs' file name to write the resource class to.");
            Console.WriteLine("           If not specified, the primary language source file name is used and");
            Console.WriteLine("           '.res' extension is replaced by '.cs' extension.");
		}

        static Boolean Parse(String sourceFile, String ietfLanguageTag)
        {
            try
            {
                using (ResXResourceReaderROS rr = new ResXResourceReaderROS(sourceFile, ietfLanguageTag)) rr.Close();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("CRITICAL: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        /// <summary>Write <paramref name="value"/> as a C# string literal, escaping what would end or alter it.</summary>
        static String Literal(Object value)
        {
            return "\"" + value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n")
                .Replace("\u0085", "\\u0085").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029") + "\"";
        }

        static Boolean Generate(String targetNamespace, String targetClassName, String targetFile)
        {
            try
            {
                using (StreamWriter sw = File.CreateText(targetFile))
                {
                    sw.WriteLine("//-----------------------------------------------------------------------");
                    sw.WriteLine("// <auto-generated>");
                    sw.WriteLine("//     This code was generated by a tool.");
                    sw.WriteLine("//");
                    sw.WriteLine("//     Changes to this file may cause incorrect behavior and will be lost");
                    sw.WriteLine("//     if the code is regenerated.");
                    sw.WriteLine("// </auto-generated>");
                    sw.WriteLine("//-----------------------------------------------------------------------");
                    sw.WriteLine("");
                    sw.WriteLine("namespace " + targetNamespace);
                    sw.WriteLine("{");
                    sw.WriteLine("	using System;");
                    sw.WriteLine("	using System.Globalization;");
                    sw.WriteLine("");
                    sw.WriteLine("	/// <summary>A strongly-typed resource class for looking up localized resources.</summary>");
                    sw.WriteLine("	internal class " + targetClassName);
                    sw.WriteLine("	{");
                    sw.WriteLine("		private static CultureInfo resourceCulture;");
                    sw.WriteLine("");
                    sw.WriteLine("		/// <summary>Override the current culture for all resource lookups using this strongly typed resource class.</summary>");
                    sw.WriteLine("		internal static CultureInfo Culture");
                    sw.WriteLine("		{");
                    sw.WriteLine("			get { return resourceCulture; }");
                    sw.WriteLine("			set { resourceCulture = value;}");
                    sw.WriteLine("		}");

                    Dictionary<String, ResXInfo>.Enumerator enumerator = ResourceManagerROS.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<String, ResXInfo> item = enumerator.Current;
                        String key = item.Key;
                        ResXInfo.DataType valueType = item.Value.ValueType;
                        Object defaultValue = item.Value.DefaultValue;

                        sw.WriteLine("");
                        if (valueType == ResXInfo.DataType.BitmapBase64)
                        {
                            sw.WriteLine("		/// <summary>Buffer the bitmap similar to " + key + ".</summary>");
                            sw.WriteLine("		private static System.Drawing.Bitmap _" + key + ";");
                            sw.WriteLine("");
                            sw.WriteLine("		/// <summary>Look up a bitmap similar to " + key + ".</summary>");
                            sw.WriteLine("		internal static System.Drawing.Bitmap " + key);
                            sw.WriteLine("		{");
                            sw.WriteLine("			get");
                            sw.WriteLine("			{");
                            sw.WriteLine("				if (_" + key + " != null)");
                            sw.WriteLine("					return _" + key + ";");
                            sw.WriteLine("");
                            sw.WriteLine("				using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(\"" + defaultValue + "\")))");
                            sw.WriteLine("				{");
                            sw.WriteLine("					_" + key + " = new System.Drawing.Bitmap(ms);");
                            sw.WriteLine("				}");
                            sw.WriteLine("				return _" + key + ";");
                            sw.WriteLine("			}");
                            sw.WriteLine("		}");
                        }
                        else
                        {
                            sw.WriteLine("		/// <summary>Look up a localized string similar to " + key + ".</summary>");
                            sw.WriteLine("		internal static string " + key);
                            sw.WriteLine("		{");
                            sw.WriteLine("			get");
                            sw.WriteLine("			{");
                            if (item.Value.CountLanguages > 0)
                            {
                                sw.WriteLine("				string fullCulture = (resourceCulture != null ? resourceCulture.IetfLanguageTag : CultureInfo.CurrentUICulture.IetfLanguageTag);");
                                sw.WriteLine("				string baseCulture =  fullCulture.Split(new char[] {'-'})[0];");

                                for (Int32 i = 0; i < item.Value.CountLanguages; i++)
                                {
                                    String languageIetfLanguageTag =   item.Value.GetLanguageValue(i).IetfLanguageTag;
                                    String languageValue = item.Value.GetLanguageValue(i).Value.ToString();

                                    sw.WriteLine("");
                                    sw.WriteLine("				if(\"" + languageIetfLanguageTag + "\" == fullCulture)");
                                    sw.WriteLine("					return " + Literal(languageValue) + ";");
                                    sw.WriteLine("				if(baseCulture != \"\" && \"" + languageIetfLanguageTag + "\".StartsWith(baseCulture))");
                                    sw.WriteLine("					return " + Literal(languageValue) + ";");
                                }
                                sw.WriteLine("				return " + Literal(defaultValue) + ";");
                            }
                            else
                            {
                                sw.WriteLine("				return " + Literal(defaultValue) + ";");
                            }
                            sw.WriteLine("			}");
                            sw.WriteLine("		}");
                        }
                    }

                    sw.WriteLine("	}");
                    sw.Write("}");
                    sw.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("CRITICAL: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }
	}
}
