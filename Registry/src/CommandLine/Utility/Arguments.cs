using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace CommandLine.Utility
{
	/// <summary>
	/// Arguments class
	/// </summary>
	public partial class Arguments
	{
		// Variables
		private StringDictionary Parameters;

		// Constructor
		public Arguments(string[] args)
		{
			Parameters = new StringDictionary();
			// Split is capped at 3 parts, so only the first '=' or ':' after the name separates it
			// from the value. Any later ones stay inside the value.
			Regex Spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase|RegexOptions.Compiled);

			// The lazy group with optional quotes at both ends strips one leading and one trailing
			// quote, even if they don't match.
			Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase|RegexOptions.Compiled);

			string Parameter = null;
			string[] Parts;

			// Valid parameters forms:
			// {-,/,--}param{ ,=,:}((",')value(",'))
			// Examples: 
			// -param1 value1 --param2 /param3"Test-:-work" 
			//   /param4=happy -param5 '--=nice=--'
			foreach (string Txt in args)
			{
				// Look for new parameters (-,/ or --) and a
				// possible enclosed value (=,:); text without those starts, such as
				// C:\doc.pdf, is a value.
				Parts = Regex.IsMatch(Txt, @"^-{1,2}|^/") ? Spliter.Split(Txt,3) : new string[] { Txt };

				switch (Parts.Length)
				{
				// Found a value (for the last parameter 
				// found (space separator))
				case 1:
					// A bare value with no pending parameter is dropped.
					if (Parameter != null)
					{
						// The first value for a name wins; later duplicates are ignored.
						// StringDictionary keys are case-insensitive, so -Verbose and -VERBOSE
						// count as the same name.
						if (!Parameters.ContainsKey(Parameter))
						{
							Parts[0] = 
								Remover.Replace(Parts[0], "$1");

							Parameters.Add(Parameter, Parts[0]);
						}
						Parameter=null;
					}
					// else Error: no parameter waiting for a value (skipped)
					break;

				// Found just a parameter
				case 2:
					// The last parameter is still waiting. 
					// With no value, set it to true.
					if (Parameter!=null)
					{
						// A parameter followed by another parameter becomes a flag with the value
						// "true".
						if (!Parameters.ContainsKey(Parameter)) 
							Parameters.Add(Parameter, "true");
					}
					// The name is held until the next argument shows whether it carries a separate
					// value.
					Parameter=Parts[1];
					break;

				// Parameter with enclosed value
				case 3:
					// The last parameter is still waiting. 
					// With no value, set it to true.
					if (Parameter!=null)
					{
						if (!Parameters.ContainsKey(Parameter)) 
							Parameters.Add(Parameter, "true");
					}

					Parameter = Parts[1];

					// Remove possible enclosing characters (",')
					if (!Parameters.ContainsKey(Parameter))
					{
						Parts[2] = Remover.Replace(Parts[2], "$1");
						Parameters.Add(Parameter, Parts[2]);
					}

					// An inline value completes the parameter, so the next bare argument is not
					// bound to it.
					Parameter=null;
					break;
				}
			}
			// In case a parameter is still waiting
			if(Parameter != null)
			{
				// A trailing parameter with no value is also stored as "true".
				if(!Parameters.ContainsKey(Parameter)) 
					Parameters.Add(Parameter, "true");
			}
		}

		// Retrieve a parameter value if it exists 
		// (overriding C# indexer property)
		public string this [string Param]
		{
			get
			{
				// Returns null for names that were never given, which Main relies on for presence
				// checks.
				return (Parameters[Param]);
			}
		}
	}
}
