/*
 * Holds settings read from a server-configuration XML string: service address, data path, intro
 * timing, sponsor slot texts and a few flags. LoadFromXml parses the XML into the fields, and the
 * getters then serve them, with paths built on Application.dataPath when the XML gives none. The
 * private parameterless constructor is the kind Singleton<T> looks up, and it sets the defaults
 * that parsing starts from: an empty service address and the login screen skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class GameConfiguration
{
    protected string m_gamePath;
    private string m_dataPath;
    protected string m_serviceUrl;
    private string m_introVideo;
    private string m_introImage;

    /// <summary>
    /// Seconds; stays at 10 unless the XML sets intro-image-timer-sec.
    /// </summary>
    public float IntroImageTimer = 10; // seconds

    private bool m_skipLogin;

    private bool m_changeLogo;
    private bool m_lockMultiplayer;
    private bool m_useUDP;
    private string m_serviceDirector;
    private string m_button1;
    private string m_button2;


    /// <summary>
    /// Both lists only grow: each LoadingSlot or FieldSlot element found by a parse is appended, so
    /// parsing the same XML twice lists every slot twice.
    /// </summary>
    public List<string> AdvertisingLoadingSlot = new List<string>();
    public List<string> AdvertisingFieldSlots = new List<string>();

    private GameConfiguration()
    {
        m_serviceUrl = string.Empty;

        m_skipLogin = true;
    }

    public string GamePath
    {
        get
        {
            if (string.IsNullOrEmpty(m_gamePath))
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.LinuxPlayer:
                        m_gamePath = "file://" + Application.dataPath + "/";
                        break;

                    default:
                        m_gamePath = Application.dataPath + "/";
                        break;
                }
            }
            return m_gamePath;
        }
    }

    /// <summary>
    /// The XML's data-path when set and non-empty, otherwise GamePath; the intro file paths are
    /// built on this value.
    /// </summary>
    public string DataPath
    {
        get
        {
            if (string.IsNullOrEmpty(m_dataPath))
            {
                return GamePath;
            }
            return m_dataPath;
        }
    }

    public string ServiceUrl
    {
        get
        {
            return m_serviceUrl;
        }
    }

    public string IntroVideo
    {
        get
        {
            // Plain concatenation, so a data-path from the XML needs its own trailing slash, as
            // GamePath already has.
            return DataPath + "intro.ogg";
        }
    }
    public string IntroImage
    {
        get
        {
            return DataPath + "intro.jpg";
        }
    }

    public bool SkipLoginScreen
    {
        get { return m_skipLogin; }
    }

    public bool ChangeLogo
    {
        get { return m_changeLogo; }
    }

    public bool LockMultiplayer
    {
        get { return m_lockMultiplayer; }
    }

    public bool UseUDP
    {
        get { return m_useUDP; }
    }

    public string ServiceDirector
    {
        get { return m_serviceDirector; }
    }

    public string Button1
    {
        get { return m_button1; }
    }

    public string Button2
    {
        get { return m_button2; }
    }

    /// <summary>
    /// Returns whatever the parse returns; no further checks are made.
    /// </summary>
    public bool LoadFromXml(string p_xmlData)
    {
        if (!ParseServerInformation(p_xmlData))
        {
            return false;
        }

        return true;
    }
    protected bool ParseServerInformation(string p_xmlData)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(p_xmlData);

            XmlNodeList nodes = doc.GetElementsByTagName("server-configuration");
            // Exactly one server-configuration element is accepted; none or several return false
            // without logging anything.
            if (nodes.Count != 1)
            {
                return false;
            }

            // Children are read in document order, so a repeated tag overwrites the earlier value;
            // unknown tag names match no case and are ignored.
            foreach (XmlNode parameter in nodes[0].ChildNodes)
            {
                switch (parameter.Name)
                {
                    case "server-base-address":
                        {
                            m_serviceUrl = parameter.InnerText;
                            break;
                        }

                    case "data-path":
                        {
                            m_dataPath = parameter.InnerText;
                            break;
                        }

                    case "intro-image-timer-sec":
                        {
                            // The file writes decimals with a point, whatever the machine's
                            // locale; any parse error lands in the catch below.
                            IntroImageTimer = float.Parse(parameter.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        }

                    case "sponsor":
                        {
                            foreach (XmlNode slot in parameter.ChildNodes)
                            {
                                switch (slot.Name)
                                {
                                    case "LoadingSlot":
                                        {
                                            AdvertisingLoadingSlot.Add(slot.InnerText);
                                            break;

                                        }
                                    case "FieldSlot":
                                        {
                                            AdvertisingFieldSlots.Add(slot.InnerText);
                                            break;

                                        }
                                }
                            }


                            break;
                        }
                    case "skip-login":
                        {
                            // bool.Parse takes only true or false, in any letter case; other text
                            // throws to the catch, leaving fields set by earlier children as they
                            // are.
                            m_skipLogin = bool.Parse(parameter.InnerText);
                            break;
                        }
                    case "change_logo":
                        {
                            m_changeLogo = bool.Parse(parameter.InnerText);
                            break;
                        }
                    case "lock-multiplayer":
                        {
                            m_lockMultiplayer = bool.Parse(parameter.InnerText);
                            break;
                        }
                    case "use_udp":
                        {
                            m_useUDP = bool.Parse(parameter.InnerText);
                            break;
                        }
                    case "serviceDirector":
                        {
                            m_serviceDirector = parameter.InnerText;
                            break;
                        }
                    case "button1":
                        {
                            m_button1 = parameter.InnerText;
                            break;
                        }
                    case "button2":
                        {
                            m_button2 = parameter.InnerText;
                            break;
                        }
                }
            }
        }
        catch (System.Exception ex)
        {
            // The whole XML is logged with the error, and any failure, malformed XML included,
            // makes the parse return false.
            Debug.LogError("Failed to parse server information:\n" + p_xmlData + "\n" + ex.Message + "\n" + ex.StackTrace);
            return false;
        }

        return true;
    }
}
