/*
 * Extracts the url and partnr arguments from a link's query. A splitter that breaks only at the
 * known argument names, so values may hold raw '&' or '=', is tried first; if it throws, the
 * standard HttpUtility query parse is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
	public static class CustomUriParser
	{
		private const string Url = "url";
		private const string Partnr = "partnr";
		private const string Action = "action";
		private static readonly List<string> ArgNames = new List<string> {
			$"{Url}=",
			$"{Partnr}=",
			$"{Action}="
		};

		/// <summary>
		/// Each of up to three passes peels one known name and its value off the front. Example:
		/// query 'url=a&amp;b=c&amp;partnr=12' gives url 'a&amp;b=c' (text up to 'partnr=',
		/// trailing '&amp;' dropped) and partnr '12'; the third pass finds nothing to add. Without
		/// a '?' the whole link is the query.
		/// </summary>
		private static NameValueCollection Parse(string linkToParse)
		{
			NameValueCollection nvc = new NameValueCollection();
			var indexOfArgsBeginning = linkToParse.IndexOf('?');
			string query = linkToParse.Substring(indexOfArgsBeginning + 1);

			for (int i = 0; i < ArgNames.Count; i++)
			{
				var argName = query.GetBeginningArgName();
				query = query.Remove(0, argName.Length);

				var argValue = query.GetBeginningArgValue();
				query = query.Remove(0, argValue.Length);

				if (argName != string.Empty)
				{
					string argNameToSet = argName.Remove(argName.LastIndexOf('='));						// So we filter the '=' char
					// The last value has no trailing '&'. A value that is not last but has no '&'
					// makes Remove(-1) throw, which sends callers to their fallback.
					string argValueToSet = string.IsNullOrEmpty(query) ? argValue : argValue.Remove(argValue.LastIndexOf('&'));		// So we filter the '&' char
					nvc.Add(argNameToSet, argValueToSet);
				}
			}

			return nvc;
		}

		private static string GetBeginningArgName(this string query)
		{
			string argName = string.Empty;

			foreach (var name in ArgNames)
			{
				if (query.StartsWith(name))
				{
					argName = name;
					break;
				}
			}

			return argName;
		}

		private static string GetBeginningArgValue(this string query)
		{
			string argValue = query;
			if (query.Length == 0)
			{
				return argValue;
			}

			// The value ends where the earliest known name appears again; if none appears, the
			// rest of the query is the value.
			var checkList = new List<int> { query.IndexOf(ArgNames[0], StringComparison.Ordinal), query.IndexOf(ArgNames[1], StringComparison.Ordinal), query.IndexOf(ArgNames[2], StringComparison.Ordinal) };
			var indexList = checkList.Where(v => v >= 0).ToList();

			if (indexList.Count == 0)
			{
				return argValue;
			}

			var nextArgNameIndex = indexList.Min();
			argValue = query.Substring(0, nextArgNameIndex);

			return argValue;
		}

		public static string GetPartNumber(string linkToParse)
		{
			if (linkToParse == null)
			{
				throw new ArgumentNullException(nameof(linkToParse));
			}

			string pn;
			// The Uri constructor runs outside the try, so a link that is not an absolute URI
			// throws here before any fallback is reached.
			string oldWayPartRef = HttpUtility.ParseQueryString(new Uri(linkToParse).Query).Get(Partnr);

			try
			{
				pn = Parse(linkToParse).Get(Partnr);
			}
			catch (Exception)
			{
				pn = oldWayPartRef;
			}

			if (pn != null)
			{
				pn = Uri.UnescapeDataString(pn);
			}

			return pn;
		}

		public static string GetUrl(string linkToParse)
		{
			if (linkToParse == null)
			{
				throw new ArgumentNullException(nameof(linkToParse));
			}

			string url;
			string oldWayUrlGet = HttpUtility.ParseQueryString(new Uri(linkToParse).Query).Get(Url);
			try
			{
				url = Parse(linkToParse).Get(Url);
			}
			catch (Exception)
			{
				url = oldWayUrlGet;
			}

			return url;
		}
	}
}
