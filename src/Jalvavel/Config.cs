/*
 * Holds the program-wide configuration as a tree of Node objects built from XML, each keeping its
 * attributes as strings and its children grouped by element name. Root loads the tree lazily from
 * the "config" text resource after Security.Decode unwraps it. LoadFromString and LoadFromFile
 * replace the tree, and MarkDirty clears it so the next Root access reloads the resource. Lookups
 * never return null: a missing child is a shared empty node, and a missing or unparsable attribute
 * gives the caller's default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Jalvavel
{
	// Config is the global configuration system. 
	// It loads XML configuration data on the fly and allows quick access to parsed attributes of the XML nodes.
	// All configuration is loaded from a text asset in Resources: config.xml.
	public static class Config
	{
		public interface INode
		{
			string Type { get; }
			string Name { get; }
			bool IsEmpty { get; }
			bool IsEnabled { get; }
			INode Child(string type);
			INode Child(string type, string name);
			IEnumerable<INode> Children(string type);
			IEnumerable<string> Attributes { get; }
			INode PlatformChild { get; }
			bool Has(string attributeKey);
			string Str(string attributeKey, string def = "");
			float Float(string attributeKey, float def = 0.0f);
			int Int(string attributeKey, int def = 0);
			bool Bool(string attributeKey, bool def = false);
		}

		private class Node : INode
		{
			/// <summary>
			/// Shared node returned for every missing child, so chained lookups such as
			/// Child("a").Child("b").Int("c", 5) end at the default instead of a null reference.
			/// </summary>
			private static readonly INode emptyNode = new Node();
			private static readonly INode[] emptyNodes = new INode[0];
			private string type = string.Empty;
			private IDictionary<string, string> attributes = new Dictionary<string, string>();
			private IDictionary<string, Node[]> childrenForTypes = new Dictionary<string, Node[]>();

			public string Type { get { return type; } }
			public string Name { get { return Str("name"); } }
			public bool IsEmpty { get { return attributes.Count == 0 && childrenForTypes.Count == 0; } }
			public bool IsEnabled { get { return Bool("enabled"); } }

			public INode Child(string type)
			{
				Node[] children;
				return childrenForTypes.TryGetValue(type, out children) ? children[0] : emptyNode;
			}

			public INode Child(string type, string name)
			{
				Node[] children;
				if (childrenForTypes.TryGetValue(type, out children))
				{
					foreach (Node child in children)
					{
						// Returns the first child whose name attribute matches. A child without
						// one has Name "", so it matches a search for the empty string.
						if (child.Name == name)
						{
							return child;
						}
					}
				}
				return emptyNode;
			}

			public IEnumerable<INode> Children(string type)
			{
				Node[] children;
				return childrenForTypes.TryGetValue(type, out children) ? children : emptyNodes;
			}

			public IEnumerable<string> Attributes { get { return attributes.Keys; } }

			public INode PlatformChild { get { return Child("android"); } }

			public bool Has(string attributeKey)
			{
				return attributes.ContainsKey(attributeKey);
			}

			public string Str(string attributeKey, string def = "")
			{
				string value;
				return attributes.TryGetValue(attributeKey, out value) ? value : def;
			}

			public float Float(string attributeKey, float def = 0.0f)
			{
				// Parsed with the invariant culture, so "1.5" reads the same on every device. Int
				// uses the default TryParse overload, and Bool accepts "true" or "false" in any
				// letter case.
				return float.TryParse(Str(attributeKey), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value) ? value : def;
			}

			public int Int(string attributeKey, int def = 0)
			{
				return int.TryParse(Str(attributeKey), out int value) ? value : def;
			}

			public bool Bool(string attributeKey, bool def = false)
			{
				return bool.TryParse(Str(attributeKey), out bool value) ? value : def;
			}

			public Node()
			{
			}

			/// <summary>
			/// Built recursively: every XML child node becomes a Node under its local name,
			/// including text and comment nodes, which .NET names "#text" and "#comment".
			/// </summary>
			public Node(XmlNode xmlElement)
			{
				type = xmlElement.LocalName;

				if (xmlElement.Attributes != null)
				{
					foreach (XmlAttribute attribute in xmlElement.Attributes)
					{
						this.attributes.Add(attribute.LocalName, attribute.Value);
					}
				}

				if (xmlElement.ChildNodes != null)
				{
					Dictionary<string, List<Node>> childrenForTypes = new Dictionary<string, List<Node>>();

					foreach (XmlNode node in xmlElement.ChildNodes)
					{
						if (!childrenForTypes.ContainsKey(node.LocalName))
						{
							childrenForTypes.Add(node.LocalName, new List<Node>());
						}

						childrenForTypes[node.LocalName].Add(new Node(node));
					}

					foreach (KeyValuePair<string, List<Node>> entry in childrenForTypes)
					{
						this.childrenForTypes.Add(entry.Key, entry.Value.ToArray());
					}
				}
			}

			/// <summary>
			/// Rebuilds an element from the stored name and attributes. Children are emitted
			/// grouped by name, so elements of different names that were interleaved in the source
			/// lose that interleaving.
			/// </summary>
			public XmlNode MakeXmlNode(XmlDocument doc)
			{
				System.Xml.XmlElement xmlElement = doc.CreateElement(Type);
				foreach (KeyValuePair<string, string> entry in attributes)
				{
					System.Xml.XmlAttribute attribute = doc.CreateAttribute(entry.Key);
					attribute.Value = entry.Value;
					xmlElement.Attributes.Append(attribute);
				}

				foreach (KeyValuePair<string, Node[]> entry in childrenForTypes)
				{
					foreach (Node node in entry.Value)
					{
						xmlElement.AppendChild(node.MakeXmlNode(doc));
					}
				}

				return xmlElement;
			}

			/// <summary>
			/// Copies the attributes and, recursively, every child, so the copy shares no Node with
			/// the source and later merges into either one leave the other unchanged.
			/// </summary>
			public Node DeepCopy()
			{
				Node newNode = new Node();
				newNode.type = this.type;
				newNode.attributes = new Dictionary<string, string>(this.attributes);
				foreach (KeyValuePair<string, Node[]> childEntry in this.childrenForTypes)
				{
					int numChildren = childEntry.Value.Length;
					Config.Node[] children = new Config.Node[numChildren];
					for (int i = 0; i < numChildren; i++)
					{
						children[i] = childEntry.Value[i].DeepCopy();
					}
					newNode.childrenForTypes.Add(childEntry.Key, children);
				}

				return newNode;
			}

			/// <summary>
			/// Overlays nodeIn onto this node in place. Its attributes overwrite or add, and child
			/// names missing here are deep-copied in. Where both sides have children of one name,
			/// they are matched by name attribute if either side's first child has one, and
			/// otherwise by position.
			/// </summary>
			public void Merge(Node nodeIn)
			{
				foreach (KeyValuePair<string, string> attributeEntry in nodeIn.attributes)
				{
					if (this.attributes.ContainsKey(attributeEntry.Key))
					{
						this.attributes[attributeEntry.Key] = attributeEntry.Value;
					}
					else
					{
						this.attributes.Add(attributeEntry);
					}
				}
				foreach (string key in nodeIn.childrenForTypes.Keys)
				{
					Node[] children = nodeIn.childrenForTypes[key];

					if (!this.childrenForTypes.ContainsKey(key))
					{
						Node[] newChildren = new Node[children.Length];
						for (int i = 0; i < children.Length; ++i)
						{
							newChildren[i] = children[i].DeepCopy();
						}
						this.childrenForTypes.Add(key, newChildren);
						continue;
					}

					Node[] destChildren = this.childrenForTypes[key];
					bool hasNames = children[0].Has("name") || destChildren[0].Has("name");
					if (hasNames)
					{
						// find any copied nodes in destination, send them a merge message.
						List<Node> childrenToAdd = new List<Node>();
						foreach (Node childFromSource in children)
						{
							bool foundChild = false;
							foreach (Node childFromDestination in destChildren)
							{
								// Every destination child with that name is merged, not just the
								// first. For example, destination [a, b] and source [b, c] merge
								// into b and gain a copy of c.
								if (childFromDestination.Name == childFromSource.Name)
								{
									childFromDestination.Merge(childFromSource);
									foundChild = true;
								}
							}
							if (!foundChild)
							{
								// didn't find a matching child, carry it safely over.
								childrenToAdd.Add(childFromSource.DeepCopy());
							}
						}
						if (childrenToAdd.Count > 0)
						{
							this.childrenForTypes[key] = Jalvavel.Util.ToArray(Jalvavel.Util.Combine(destChildren, childrenToAdd));
						}
						continue;
					}

					// Go by index. Merge if matched, deep copy otherwise
					int maxLength = System.Math.Max(children.Length, destChildren.Length);
					// Example: 2 destination and 3 source children give 3 results, the first two
					// merged in place and the third a deep copy from the source.
					Node[] newMergedChildren = new Node[maxLength];
					for (int i = 0; i < maxLength; ++i)
					{
						if ((i < children.Length) && (i < destChildren.Length))
						{
							// just merge
							destChildren[i].Merge(children[i]);
							newMergedChildren[i] = destChildren[i];
						}
						else if (i < children.Length)
						{
							// deep copy to new one
							newMergedChildren[i] = children[i].DeepCopy();
						}
						else
						{
							// carry old one over
							newMergedChildren[i] = destChildren[i];
						}
					}
					this.childrenForTypes[key] = newMergedChildren;
				}
			}
		}

		private static INode root;
		public static INode Root
		{
			get
			{
				// Loads on first access or after MarkDirty, logging a failure only as a warning.
				// If nothing loads, an error is logged and an empty node is kept, so later calls
				// do not retry.
				if (root == null)
				{
					LoadFromTextResource("config", true);
					if (root == null)
					{
						UnityEngine.Debug.LogError("Config was not initialized, and could not default init from config.xml resource");
						root = new Node();
					}
				}
				return root;
			}
		}

		public static void LoadFromString(string xmlString)
		{
			// A parse failure sets root to null, so the next Root access reloads the resource.
			root = CreateFromString(xmlString);
		}

		public static INode CreateFromString(string xmlString)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.LoadXml(xmlString);
				return new Node(xmlDocument.DocumentElement);
			}
			catch (XmlException exception)
			{
				UnityEngine.Debug.LogError("Config: Could not parse xmlString: " + xmlString);
				UnityEngine.Debug.LogError(exception);
				return null;
			}
		}

		public static void LoadFromTextResource(string xmlResourceName, bool failOk = false)
		{
			try
			{
				UnityEngine.TextAsset xmlFile = UnityEngine.Resources.Load(xmlResourceName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
				// A missing resource makes xmlFile null, so the .text access throws into the
				// catch. A hash mismatch makes Decode return an empty string, which fails to parse
				// and leaves root null.
				string text = Jalvavel.Security.Decode(xmlFile.text, Jalvavel.Security.ConfigSalt, false);
				LoadFromString(text);
			}
			catch (Exception exception)
			{
				string message = "Couldn't load xml resource " + xmlResourceName + " because of " + exception;
				if (failOk)
				{
					UnityEngine.Debug.LogWarning(message);
				}
				else
				{
					UnityEngine.Debug.LogError(message);
				}
			}
		}

		public static bool LoadFromFile(string xmlFileName)
		{
			try
			{
				using (StreamReader streamReader = new StreamReader(xmlFileName))
				{
					LoadFromString(streamReader.ReadToEnd());
					// True only if the text parsed. If the file cannot be read, the catch returns
					// false and root keeps its previous value.
					return root != null;
				}
			}
			catch (Exception exception)
			{
				UnityEngine.Debug.LogError("Couldn't open file " + xmlFileName + " because of " + exception);
				return false;
			}
		}

		public static INode CreateFromFile(string xmlFileName)
		{
			try
			{
				using (StreamReader streamReader = new StreamReader(xmlFileName))
				{
					return CreateFromString(streamReader.ReadToEnd());
				}
			}
			catch (Exception exception)
			{
				UnityEngine.Debug.LogError("Couldn't open file " + xmlFileName + " because of " + exception);
				return null;
			}
		}

		/// <summary>
		/// Both arguments are cast to Node, so they must be trees produced by this class; node's
		/// content is merged into destNode in place.
		/// </summary>
		public static void Merge(INode destNode, INode node)
		{
			((Node)destNode).Merge((Node)node);
		}

		public static string GetXmlString(INode node)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.AppendChild(((Node)node).MakeXmlNode(xmlDocument));

			using (StringWriter sw = new StringWriter())
			using (XmlWriter xw = XmlWriter.Create(sw))
			{
				xmlDocument.WriteTo(xw);
				xw.Flush();
				return sw.ToString(); 
			}
		}

		public static void MarkDirty()
		{
			// Only clears the cached tree; the next Root access reloads from the resource,
			// discarding anything set through LoadFromString or LoadFromFile.
			root = null;
		}
	}
}
