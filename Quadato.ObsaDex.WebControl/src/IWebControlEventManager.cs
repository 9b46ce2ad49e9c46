/*
 * Declares a generic contract, limited to reference types, for registering and unregistering named
 * events per browser instance.
 */
namespace Quadato.ObsaDex.WebControl
{
    public interface IWebControlEventManager<T> where T : class
    {
        void Register(T webBrowser, string eventName);
        void UnRegister(T webBrowser, string eventName);
        void UnRegisterAll();
    }   
}
