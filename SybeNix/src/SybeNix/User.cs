/*
 * Holds a single user or group name and raises PropertyChanged on every assignment, even an
 * unchanged one; the constructor taking a name goes through the same setter.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SybeNix
{
    public class User : INotifyPropertyChanged
    {
        private string myName;

        public User()
        {
        }

        public User(string name)
        {
            Name = name;
        }

        public string Name
        {
            get => myName;
            set
            {
                myName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
