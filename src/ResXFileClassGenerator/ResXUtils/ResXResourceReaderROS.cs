using System;
using System.Drawing;
using System.IO;
using System.Xml;

namespace System.Resources
{
	/// <summary>Provides a resource reader for <c>*.resx</c> files.</summary>
	public class ResXResourceReaderROS : IDisposable
	{
		/// <summary>Internal disposal flag.</summary>
		private Boolean _disposed = false; 

		/// <summary>Initializes a new instance of the<see cref="ResXResourceReaderROS"/> class for the specified file.</summary>
		/// <exception cref="System.ArgumentException">On entry, <paramref name="path"/> must not be <c>NULL</c> or 
		/// <c>empty</c> and the file specified in <paramref name="path"/> must exist.</exception>
		public ResXResourceReaderROS(String path, String ietfLanguageTag)
		{
			// Throws ArgumentException for a null or empty path; a whitespace-only or missing path
			// fails the existence check below.
			if (String.IsNullOrEmpty(path)) 
				throw new ArgumentException("Must not be null, empty or whitespace.", "path");

			if (!File.Exists(path)) 
				throw new ArgumentException("Must exist.", "path");

			// Any exception from here on is logged and swallowed, so the constructor returns
			// normally. Resources registered before the failure stay in ResourceManagerROS, and
			// the rest of the file is not read.
			try
            {
                // Load file as an Xml document
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                // Iterate <data> nodes in xml document
                foreach (XmlNode dataNode in doc.DocumentElement.ChildNodes)
                {
                    // Only direct children of the root named "data" are read; resheader and other
                    // elements are ignored.
                    if (dataNode.Name == "data")
                    {
                        // Default data type is 'String'
                        ResXInfo.DataType resultDataType = ResXInfo.DataType.String;

                        // Get data node attributes
                        XmlAttribute nameAttribute = dataNode.Attributes["name"];
                        XmlAttribute mimetypeAttribute = dataNode.Attributes["mimetype"];
                        XmlAttribute typeAttribute = dataNode.Attributes["type"];

                        // Validate data type
                        if (typeAttribute != null && typeAttribute.InnerText.Contains("Bitmap"))
                        {
                            // Bitmap, check if base 64-encoded - expected, as "*.resx" files cannot 
                            // contain image data as "*.bmp" etc. is not supported in "*.resx" files!

                            if (mimetypeAttribute.InnerText == "application/x-microsoft.net.object.bytearray.base64")
                                resultDataType = ResXInfo.DataType.BitmapBase64;
                            else
                            {
                                Console.WriteLine("ERROR: Bitmap '" + nameAttribute.InnerText + "' unsupported image data format. Skip this resource.");
                                continue;
                            }
                        }
                        else
                        {
                            // not interpreted as in "*.resx" file provided as source:
                            // - strings are not marked as such, and are the "undecorated" type -> result is fine
                            // - any other data types are currently not supported -> skip

                            if (typeAttribute != null)
                            {
                                // Any typed entry other than a bitmap is skipped; untyped entries
                                // are read as strings.
                                Console.WriteLine("ERROR: Unknown resource type '" + typeAttribute.InnerText + "'. Skip this resource.");
                                continue;
                            }
                        }

                        // Iterate <value> nodes in current <data> node
                        XmlNode valueNode = null;
                        // If a data node has several value children, the last one wins.
                        foreach (XmlNode valueChildNode in dataNode.ChildNodes)
                            if (valueChildNode.Name == "value") 
                                valueNode = valueChildNode;

                        // Validate name and add data if valid
                        if (nameAttribute == null)
                        {
                            Console.WriteLine("ERROR: Resource value without name. Skip this resource.");
                            continue;
                        }
                        else
                        {
                            if (valueNode == null)
                            {
                                Console.WriteLine("ERROR: Resource without value. Skip this resource.");
                                continue;
                            }
                            else
                            {
                                //  Value is found -> only strings or base64 encoded bitmap images are understood.
                                
                                String valueString = null;

                                if (resultDataType == ResXInfo.DataType.BitmapBase64)
                                {
                                    // Base-64 text in resx files is often wrapped over lines.
                                    // Stripping whitespace keeps the stored value on one line,
                                    // which matters because Program writes it unescaped into a
                                    // generated string literal.
                                    valueString = valueNode.InnerText.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
                                    
                                    if (valueString != null)
                                    {
                                        // Convert base-64 encoded string to bitmap
                                        Byte[] valueBytes = Convert.FromBase64String(valueString);

                                        // Recover an instance of a bitmap from the array of bytes
                                        if (valueBytes != null && valueBytes.Length > 0)
                                        {
                                            Bitmap valueBitmap = null;
                                            using (MemoryStream ms = new MemoryStream(valueBytes))
                                            {
                                                // Decoding here only proves the data is a readable
                                                // image; the bitmap itself is discarded and the
                                                // base-64 text is stored. Bytes that are not an
                                                // image throw, which ends reading of this file
                                                // through the outer catch.
                                                valueBitmap = new System.Drawing.Bitmap(ms);
                                            }

                                            if (valueBitmap == null)
                                            {
                                                Console.WriteLine("ERROR: Bitmap '" + nameAttribute.InnerText + "' unable to create bitmap from image data. Skip this resource.");
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // An empty value decodes to zero bytes and is skipped.
                                            Console.WriteLine("ERROR: Bitmap '" + nameAttribute.InnerText + "' with empty image data. Skip this resource.");
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR: Bitmap '" + nameAttribute.InnerText + "' without image data. Skip this resource.");
                                        continue;
                                    }
                                }
                                else
                                    valueString = valueNode.InnerText;


                                ResXInfo resXInfo = null;

                                // A null or whitespace tag marks the primary file, whose entries
                                // define the resource set; the first entry with a given name wins.
                                if (String.IsNullOrWhiteSpace(ietfLanguageTag))
                                {
                                    // Set primary language

                                    if (ResourceManagerROS.ContainsKey(nameAttribute.Value))
                                    {
                                        Console.WriteLine("ERROR: Resource name '" + nameAttribute.Value + "' already in use. Skip this resource.");
                                        continue;
                                    }

                                    // For bitmaps the value stays a base-64 string; the generated
                                    // class decodes it when first requested.
                                    resXInfo = new ResXInfo(resultDataType, valueString);
                                    ResourceManagerROS.Add(nameAttribute.Value, resXInfo);
                                }
                                else
                                {
                                    // Set alternative language

                                    resXInfo = ResourceManagerROS.GetResXInfo(nameAttribute.Value);
                                    // Alternative entries can only extend names the primary file
                                    // defined, so the primary file must be parsed first. The data
                                    // type is not compared with the primary entry.
                                    if (resXInfo == null)
                                    {
                                        Console.WriteLine("ERROR: Resource name '" + nameAttribute.Value + "' must exist to add a language specific value. Skip this resource.");
                                        continue;
                                    }

                                    // A name repeated within one alternative file adds a second
                                    // value for the same tag; the generated getter returns the
                                    // first.
                                    resXInfo.AddLanguageValue(ietfLanguageTag, valueString);
                                }
                            }
                        }
                    }
                }
			}
            catch(Exception ex)
            {
                Console.WriteLine("ERROR: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
		}

		#region IDisposable Members

		/// <summary>Close the resource reader.</summary>
		public void Dispose()
		{
			this.Dispose(true);
            System.GC.SuppressFinalize(this);
    	}

		/// <summary>	 
		/// Internal call to setup disposal.	
		/// </summary>
		public virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// The reader holds no open handles because all work happens in the constructor, so
				// disposal only sets the flag.
				_disposed = true;           
			}
		}

		#endregion IDisposable Members

		/// <summary>Closes the resource reader.</summary>
		public void Close()
		{ this.Dispose(); }
	}
}
