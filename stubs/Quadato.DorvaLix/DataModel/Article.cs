// Host stand-in (not the real platform): a project's parts (articles), functions, the host's selection, and object
// identifiers. Objects get their identifier when created; a part loads its unique id from the stand-in parts database.
using System.Collections.Generic;
using System.Linq;
using Quadato.DorvaLix.MasterData;

namespace Quadato.DorvaLix.DataModel
{
    public partial class StorableObject
    {
        private static readonly Dictionary<string, StorableObject> s_objects = new Dictionary<string, StorableObject>();
        private string m_identifier;

        /// <summary>The object's identifier, given at its first use.</summary>
        public string ToStringIdentifier()
        {
            lock (s_objects)
            {
                if (m_identifier == null)
                {
                    m_identifier = "obj:" + (s_objects.Count + 1);
                    s_objects[m_identifier] = this;
                }
                return m_identifier;
            }
        }

        public static StorableObject FromStringIdentifier(string strIdentifier)
        {
            lock (s_objects)
            {
                StorableObject found;
                return s_objects.TryGetValue(strIdentifier ?? "", out found) ? found : null;
            }
        }

        /// <summary>The open project holding the object.</summary>
        public virtual Project Project
        {
            get { return new ProjectManager().OpenProjects.FirstOrDefault(p => p.m_pages.Contains(this as Page) || p.m_articles.Contains(this as Article)); }
        }
    }

    public partial class Project
    {
        internal readonly List<Article> m_articles = new List<Article>();

        public Article[] Articles
        {
            get { return m_articles.ToArray(); }
        }
    }

    /// <summary>A part used in a project.</summary>
    public partial class Article : StorableObject
    {
        private readonly Project m_project;

        public Article(Project project, string strPartNr, string strVariant)
        {
            m_project = project;
            PartNr = strPartNr;
            Variant = strVariant;
            Properties = new ArticlePropertyList();
            project.m_articles.Add(this);
        }

        public string PartNr { get; private set; }
        public string Variant { get; private set; }
        public ArticlePropertyList Properties { get; private set; }

        public override Project Project { get { return m_project; } }

        public void LockObject() { }

        /// <summary>Takes the part's data (its unique id) from the parts database.</summary>
        public void LoadFromMasterdata()
        {
            MDPart part = MDPartsDatabase.AllParts.FirstOrDefault(p => p.PartNr == PartNr);
            if (part != null)
                Properties.ARTICLE_UNIQUEID = part.Properties.ARTICLE_UNIQUEID;
        }
    }

    public partial class ArticlePropertyList : PropertyList
    {
        public PropertyValue ARTICLE_UNIQUEID { get; set; } = "";
    }

    /// <summary>A function (device) of a project.</summary>
    public partial class Function : StorableObject
    {
        public FunctionPropertyList Properties { get; } = new FunctionPropertyList();
    }

    public partial class FunctionPropertyList : PropertyList
    {
        public string FUNC_CODE { get; set; } = "";
    }

    public partial class PropertyValue
    {
        public static bool operator ==(PropertyValue a, string b) { return (object)a == null ? b == null : a.ToString() == b; }
        public static bool operator !=(PropertyValue a, string b) { return !(a == b); }
    }

    /// <summary>What the user has selected and opened in the host; the host side sets it with <see cref="Open"/>.</summary>
    public partial class SelectionSet
    {
        private static readonly List<Page> s_openedPages = new List<Page>();
        private static readonly List<Page> s_selectedPages = new List<Page>();

        public bool LockProjectByDefault { get; set; }
        public bool LockSelectionByDefault { get; set; }

        /// <summary>The host's side: opens a page in the editor, selected or not.</summary>
        public static void Open(Page page, bool bSelected)
        {
            lock (s_openedPages)
            {
                s_openedPages.Remove(page);
                s_openedPages.Insert(0, page);
                s_selectedPages.Remove(page);
                if (bSelected)
                    s_selectedPages.Insert(0, page);
            }
        }

        public bool IsPageSelected { get { lock (s_openedPages) return s_selectedPages.Count > 0; } }
        public Page[] OpenedPages { get { lock (s_openedPages) return s_openedPages.ToArray(); } }
        public Page[] GetSelectedPages() { lock (s_openedPages) return s_selectedPages.ToArray(); }
        public StorableObject CurrentlyEdited { get { return OpenedPages.FirstOrDefault(); } }

        /// <summary>The project of the edited page, else the first open project.</summary>
        public Project GetCurrentProject(bool bAskUser)
        {
            return CurrentlyEdited?.Project ?? new ProjectManager().OpenProjects.FirstOrDefault();
        }
    }
}

namespace Quadato.DorvaLix.DataModel.EObjects { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.GraphicsEditor { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.EObjectHandling { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.Electrical { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.Devices { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.E3D { internal class Namespace019 { } }
namespace Quadato.DorvaLix.DataModel.EProjectManagement { internal class Namespace019 { } }
namespace Quadato.DorvaLix.ProjectData.Hardware { internal class Namespace019 { } }
namespace Quadato.DorvaLix.EventHandling { internal class Namespace019 { } }
