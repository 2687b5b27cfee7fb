/*
 * Loads shader quality settings for each quality level from an XML text asset and sends the chosen
 * level's settings to subscribers. On Start, LoadXMLFile parses the asset and, for each of the
 * five Quality levels, selects the child elements of /QualitySettings/<level name> and merges them
 * into m_attributes through QualityTypes.ReadAttributes. Assigning qualityLevel or
 * useFallbackShader stores the value and then raises QualityEvent with that level's attributes and
 * the fallback flag. Listeners join through the static AddListener, which finds the manager in the
 * scene. QualityTypes.WriteAttribute emits the same Displacement, DepthBlend and SelfShadowing
 * elements that ReadAttributes reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AdvTex4 {
    // Reads quality settings from a file.
    [AddComponentMenu("AdvancedTexturing/Quality Manager")]
    public class QualityManager : MonoBehaviour
    {
        /// <summary>
        /// Carries one snapshot per event: the attributes of the current level and whether the
        /// fallback shader should be forced.
        /// </summary>
        public class QualityArgs : EventArgs
        {
            public QualityTypes.QualityAttributes m_attributes;
            public bool m_forceFallback;

            public QualityArgs(QualityTypes.QualityAttributes attrib, bool useFallback)
            {
                m_attributes = attrib;
                m_forceFallback = useFallback;
            }
        }

        public delegate void QualityHandler(object obj, QualityArgs args);
        public event QualityHandler QualityEvent;

        /// <summary>
        /// Holds one entry per Quality level, indexed by the enum's integer value 0 to 4; an entry
        /// keeps default field values until LoadXMLFile fills it.
        /// </summary>
        private QualityTypes.QualityAttributes[] m_attributes = new QualityTypes.QualityAttributes[5];
        private QualityTypes.Quality m_qualityLevel;
        private bool m_useFallbackShader;

        public TextAsset m_qualitySettingsXML;

        /// <summary>
        /// The setter raises QualityEvent on every assignment, including when the new value equals
        /// the old one.
        /// </summary>
        public QualityTypes.Quality qualityLevel
        {
            get { return m_qualityLevel; }
            set 
            {
                m_qualityLevel = value;
                SetQuality();
            }
        }

        /// <summary>
        /// Like qualityLevel, each assignment stores the flag and broadcasts straight away.
        /// </summary>
        public bool useFallbackShader
        {
            get { return m_useFallbackShader; }
            set 
            {
                m_useFallbackShader = value;
                SetQuality();
            }
        }

        // Load the quality settings from file, then mimic an event being fired from changing the quality
        void Start()
        {
            // Returning here skips SetQuality, so no initial event is raised when there is no
            // settings asset.
            if (m_qualitySettingsXML == null)
            {
                Debug.Log("No quality settings file exists, quality cannot be changed.");
                return;
            }
            else if (!LoadXMLFile())
            {
                Debug.Log("Error in quality file, quality cannot be changed.");
            }

            // Also reached after a parse failure, in which case the broadcast carries whatever
            // m_attributes holds for the current level.
            SetQuality();
        }

        public static void AddListener(QualityHandler newListener)
        {
            // If no QualityManager exists the listener is not registered; a listener added after
            // the manager's Start misses the initial broadcast and only hears later changes.
            QualityManager q = (QualityManager)FindObjectOfType(typeof(QualityManager));
            if (q != null)
            {
                q.QualityEvent += new QualityHandler(newListener.Invoke);
            }
        }

        // Load an XML file containing the settings, as passed in by my terrain demo
        private bool LoadXMLFile()
        {
            XmlDocument qualityXML = new XmlDocument();
            try
            {
                qualityXML.LoadXml(m_qualitySettingsXML.text);
            }
            catch (XmlException x)
            {
                Debug.Log("Error loading XML file:" + x.Message);
                m_qualitySettingsXML = null;
                return false;
            }

            // The count 5 matches both the length of m_attributes and the number of Quality
            // values.
            for (int i = 0; i < 5; ++i)
            {
                string xPathname = "/QualitySettings/" + QualityTypes.GetQualityName(i) + "/*";
                XmlNodeList nodes = qualityXML.SelectNodes(xPathname);
                // Passing by ref writes straight into the array element, so fields whose elements
                // are absent keep their earlier values.
                QualityTypes.ReadAttributes(nodes, ref m_attributes[i]);
            }

            return true;
        }

        // Pass the current settings
        private void SetQuality()
        {
            // The cast is used as an array index, so a Quality value outside 0 to 4 throws
            // IndexOutOfRangeException.
            QualityArgs args = new QualityArgs(m_attributes[(int)m_qualityLevel], m_useFallbackShader);
            // Does nothing if no listener has subscribed yet.
            QualityHandler handler = QualityEvent;
            if (handler != null)
                handler(this, args);
        }
    }

    public static class QualityTypes
    {
        /// <summary>
        /// Each integer value doubles as an index into QualityManager's attribute array;
        /// GetQualityName strips the leading underscore to form the XML element name.
        /// </summary>
        public enum Quality { _VeryLow = 0, _Low, _Medium, _High, _VeryHigh };

        // The quality settings that affect shaders
        public struct QualityAttributes
        {
            public TextureBlending.Displacement m_displacement;
            public bool m_depthBlending;
            public bool m_selfShadowing;
            public float m_displacementCutoff;
        }

        private static Dictionary<string, int> s_dictionary;

        /// <summary>
        /// Appends three sibling elements under root in the layout ReadAttributes expects; the
        /// cutoff is written with float.ToString in the current culture.
        /// </summary>
        public static void WriteAttribute(XmlDocument document, XmlNode root, QualityAttributes attribute)
        {
            XmlNode nodeDispl = document.CreateElement("Displacement");
            {
                XmlAttribute typeAttr = document.CreateAttribute("Type");
                typeAttr.Value = attribute.m_displacement.ToString();
                nodeDispl.Attributes.Append(typeAttr);

                XmlAttribute distAttr = document.CreateAttribute("Distance");
                distAttr.Value = attribute.m_displacementCutoff.ToString();
                nodeDispl.Attributes.Append(distAttr);
            }
            root.AppendChild(nodeDispl);

            XmlNode nodeDepth = document.CreateElement("DepthBlend");
            // The literal "True"/"False" strings match the exact comparison ReadAttributes uses
            // when reading them back.
            nodeDepth.InnerText = (attribute.m_depthBlending) ? "True" : "False";
            root.AppendChild(nodeDepth);

            XmlNode nodeSelfShadow = document.CreateElement("SelfShadowing");
            nodeSelfShadow.InnerText = (attribute.m_selfShadowing) ? "True" : "False";
            root.AppendChild(nodeSelfShadow);
        }

        // Convert the values given into usable structures.
        public static void ReadAttributes(XmlNodeList nodes, ref QualityAttributes attribute)
        {
            // Elements may come in any order; if one appears twice, the later one overwrites the
            // earlier value.
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "Displacement")
                {
                    // A Displacement element with no Type attribute makes the indexer return null,
                    // so reading Value throws.
                    string t = node.Attributes["Type"].Value;
                    switch (t)
                    {
                        case "Tessellation":
                            attribute.m_displacement = TextureBlending.Displacement.Tessellation;
                            break;
                        case "POM":
                            attribute.m_displacement = TextureBlending.Displacement.POM;
                            break;
                        case "Relief":
                            attribute.m_displacement = TextureBlending.Displacement.Relief;
                            break;
                        case "Parallax":
                            attribute.m_displacement = TextureBlending.Displacement.Parallax;
                            break;
                        case "None":
                            attribute.m_displacement = TextureBlending.Displacement.None;
                            break;
                        // An unrecognised Type leaves m_displacement as it was, though the
                        // Distance below is still read.
                        default:
                            break;
                    }

                    // float.Parse uses the current culture and throws on a missing or non-numeric
                    // Distance.
                    attribute.m_displacementCutoff = float.Parse(node.Attributes["Distance"].Value);
                }
                else if (node.Name == "DepthBlend")
                {
                    // The comparison is exact and case-sensitive, so "true" or "TRUE" yields
                    // false.
                    attribute.m_depthBlending = (node.InnerText == "True") ? true : false;
                }
                else if (node.Name == "SelfShadowing")
                {
                    attribute.m_selfShadowing = (node.InnerText == "True") ? true : false;
                }
            }
        }

        public static string GetQualityName(int num)
        {
            // For example, 3 becomes "_High", and Substring(1) returns "High".
            return ((Quality)num).ToString().Substring(1);
        }
    }
}
