using System.Collections.Concurrent;
using CefSharp;

namespace Quadato.ObsaDex.WebControl
{
}
