// Stand-in for the host design program's API2020Interface: a plain app that lets the add-in run.
// It is no part of the host; the host side (an example or a test) fills its profile, sets
// Global.App and delivers notifications through it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace API2020Interface
{
    public enum NotificationId { ID_REGISTRATION_PHASE, ID_460_BROKER_PO_SELECT }
    public enum FACTORY_TYPE { MF2020_EXPORT }
    public enum ClassIdSpec { CLSID_SPEC_2020_GETDATA }

    public static class Global
    {
        /// <summary>The running app; the host sets it.</summary>
        public static IMApp App { get; set; }
    }

    public interface IMNotificationTarget
    {
        bool Notify(IMTransactionContext transaction);
    }

    public class MNotificationFilter
    {
        readonly HashSet<NotificationId> m_ids = new HashSet<NotificationId>();
        public void Set(NotificationId id, bool on) { if (on) m_ids.Add(id); else m_ids.Remove(id); }
        public bool IsSet(NotificationId id) { return m_ids.Contains(id); }
    }

    public class MNotificationParams
    {
        public MNotificationFilter NotificationFilter { get; } = new MNotificationFilter();
        public IMNotificationTarget Target { get; set; }
    }

    public class IMTransactionContext
    {
        readonly int m_menuId;
        readonly IMDocument m_doc;
        public IMTransactionContext(NotificationId id, int menuId = 0, IMDocument doc = null)
        {
            NotificationId = id;
            m_menuId = menuId;
            m_doc = doc;
        }
        public NotificationId NotificationId { get; private set; }
        public int GetCustomMenu() { return m_menuId; }
        public object GetReqDocument() { return m_doc; }
    }

    /// <summary>An entry that an add-in put into one of the app's menus.</summary>
    public class MenuEntry
    {
        public string Menu;
        public string Caption;
        public int Id;
    }

    public class IMApp
    {
        readonly List<MNotificationParams> m_registered = new List<MNotificationParams>();
        readonly Dictionary<string, string> m_profile = new Dictionary<string, string>();
        public List<MenuEntry> Menus { get; } = new List<MenuEntry>();

        public void SetProfileString(string section, string key, string value) { m_profile[section + "|" + key] = value; }

        public string GetProfileString(string section, string key, string defaultValue)
        {
            string value;
            return m_profile.TryGetValue(section + "|" + key, out value) ? value : defaultValue;
        }

        public void RegisterNotification(MNotificationParams param) { m_registered.Add(param); }

        public void UnregisterNotification(IMNotificationTarget target) { m_registered.RemoveAll(p => p.Target == target); }

        /// <summary>Delivers the notification to each target whose filter has its ID.</summary>
        public void Deliver(IMTransactionContext transaction)
        {
            foreach (MNotificationParams param in m_registered)
                if (param.NotificationFilter.IsSet(transaction.NotificationId))
                    param.Target.Notify(transaction);
        }

        public int RegisterCustomMenuAddins(string menu, string caption, string command, string toolTip, int order,
            IntPtr bitmap, IntPtr largeBitmap, bool enabled, bool visible, int helpId)
        {
            MenuEntry entry = new MenuEntry { Menu = menu, Caption = caption, Id = Menus.Count + 1 };
            Menus.Add(entry);
            return entry.Id;
        }

        /// <summary>Selects a menu entry by caption, as a user would, with the document it works on.</summary>
        public void SelectMenu(string menu, string caption, IMDocument doc)
        {
            MenuEntry entry = Menus.First(e => e.Menu == menu && e.Caption == caption);
            Deliver(new IMTransactionContext(NotificationId.ID_460_BROKER_PO_SELECT, entry.Id, doc));
        }

        /// <summary>The host's Application Integration licence check: this stand-in has no licence and always refuses.</summary>
        public bool InitUbiwmeDoc(int module) { return false; }

        public IMFactoryClass GetMFactoryClass(FACTORY_TYPE type) { return new IMFactoryClass(); }
    }

    public class IMFactoryClass
    {
        public object NewSpec(ClassIdSpec id) { return new IMSpecGetData(); }
    }

    public class IMSpecGetData
    {
        internal string Param = string.Empty;
        internal string Value = string.Empty;
        public void SetParam(string param) { Param = param; }
        public string GetValue() { return Value; }
    }

    /// <summary>An open design, holding its data as XML.</summary>
    public class IMDocument
    {
        readonly string m_xml;
        public IMDocument(string xml) { m_xml = xml; }

        /// <summary>The parameter of the last spec the document filled; null until then.</summary>
        public string RequestedParam { get; private set; }

        public void GetSpec(IMSpecGetData spec)
        {
            RequestedParam = spec.Param;
            spec.Value = m_xml;
        }
    }
}
