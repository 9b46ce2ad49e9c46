/*
 * Holds the user and group names picked in the directory object picker, offered in the user combo box.
 */
using System.Collections.ObjectModel;

namespace SybeNix
{
    public class AllUserAndGroups : ObservableCollection<string>
    {
    }
}
