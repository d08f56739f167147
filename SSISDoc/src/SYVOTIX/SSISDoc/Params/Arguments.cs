using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace SYVOTIX.SSISDoc.Params
{
	/// <summary>
	/// Parses "-name=value", "--name:value", "/name value" and bare "-switch" forms into a
	/// name/value dictionary.
	/// </summary>
	public class Arguments
	{
		// variables
		private StringDictionary 		Parameters;
		private string[]				Args;
		// constructors
		public Arguments()
		{
		}
		public Arguments(string[] Args)
		{
			this.Args = Args;
			Initialize();
		}
		// properties
        /// <summary>
        /// indexer
        /// </summary>
        /// <param name="Param">parameter name</param>
        /// <returns>parameter vallue</returns>
		public string this[string Param] 
		{ 
			get 
			{ 
				// Lookup lowercases the name, and an absent parameter returns null.
				return(Parameters[Param.ToLower()]); 
			} 
		}
        public int Count
        {
            get
            {
                // Parameters stays null when the parameterless constructor is used, so Count
                // reports 0.
                if (Parameters != null)
                    return Parameters.Count;
                else
                    return 0;
            }
        }
		protected virtual void Initialize()
		{
			// init variables
			Parameters 		= new StringDictionary();
			// read arguments and populate arguments collection as name and value pairs
			Regex 	Splitter	= new Regex(@"^-{1,2}|^/|=|:",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			// Strips one optional surrounding quote, e.g. "'My Pwd'" becomes My Pwd.
			Regex	Remover	= new Regex(@"^['""]?(.*?)['""]?$",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			string 			Parameter = null;
			string[] 		Parts;
			foreach(string Txt in Args) 
			{
				// After a name without a value, a word without a name prefix is that value whole,
				// so a value such as "c:\temp" is not split at its colon.
				Parts = Parameter != null && !Regex.IsMatch(Txt, @"^-{1,2}|^/") ? new string[] { Txt } : Splitter.Split(Txt,3);
                switch (Parts.Length)
                {
                    case 1: // no parameter name found
                        // A value is stored only if a name is pending; a lone value with no name
                        // before it is dropped.
                        if (Parameter != null)
                        {
                            // The first occurrence of a name wins and later repeats are ignored.
                            if (!Parameters.ContainsKey(Parameter.ToLower()))
                            {
                                Parts[0] = Remover.Replace(Parts[0], "$1");
                                Parameters.Add(Parameter.ToLower(), Parts[0]);
                            }
                            Parameter = null;
                        }
                        break;
                    case 2: // parameter name found as first part only, second part is empty
                        // A name followed directly by another name is a switch and gets "true".
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter.ToLower()))
                                Parameters.Add(Parameter.ToLower(), "true");
                        }
                        Parameter = Parts[1];
                        break;
                    case 3: // parameter name found and it has also value
                        // first previous paramter in the list if any
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter.ToLower()))
                                Parameters.Add(Parameter.ToLower(), "true");
                        }
                        Parameter = Parts[1];
                        // cleanup 
                        if (!Parameters.ContainsKey(Parameter.ToLower()))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter.ToLower(), Parts[2]);
                        }
                        Parameter = null;

                        break;
                }
			}
			// treat last parameter as switch
			if (Parameter != null)
			{
                if (!Parameters.ContainsKey(Parameter.ToLower()))
                    Parameters.Add(Parameter.ToLower(), "true");
			}
		}
		public override string ToString()
	    {
			StringBuilder Sb = new StringBuilder("Parameters are:"+Environment.NewLine);
			foreach(System.Collections.DictionaryEntry Item in Parameters)
			{
				Sb.Append((string)Item.Key+":"+(string)Item.Value+Environment.NewLine);
			}
			return(Sb.ToString());
		}
	}
}
