/*
 * Keeps an editable form of a 2CD file: a header plus one name-keyed dictionary per section. Load
 * reads the XML through file2CDIO into the serializable low-level object, and ExtractRawData
 * copies each array entry into a dictionary. Save goes the other way: FillRawData rebuilds the
 * arrays from the dictionaries, then file2CDIO writes them. Load adds to the dictionaries without
 * clearing them, and the properties can swap any of them out whole. Some attributes the low-level
 * records carry are not kept here, so a load followed by a save can reset them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using File2CFHelper.LowLevel.File2CD;

namespace File2CFHelper.HighLevel
{
	public class File2CD
	{
		/// <summary>
		/// Holds FILENAME2CF and VERSION2CF of the file root; Load sets its fields in place rather
		/// than replacing the object.
		/// </summary>
		private File2CFHelper.HighLevel.CD.Header			header;
		/// <summary>
		/// Every dictionary is keyed by entry name (customs by App.Name), so a repeated key in one
		/// file makes Add throw during Load.
		/// </summary>
		private Dictionary<string, File2CFHelper.HighLevel.CD.Category>		categories;
		private Dictionary<string, File2CFHelper.HighLevel.CD.Variable>		variables;
		private Dictionary<string, File2CFHelper.HighLevel.CD.AccessLevel>	accessLevels;
		private Dictionary<string, File2CFHelper.HighLevel.CD.WatchGroup>	watchGroups;
		private Dictionary<string, File2CFHelper.HighLevel.CD.Setup>		setups;
		private Dictionary<string, File2CFHelper.HighLevel.CD.Condition>	conditions;
		private Dictionary<string, File2CFHelper.HighLevel.CD.Custom>		customs;

		/// <summary>
		/// Starts empty so Load can add into the collections and Save on a fresh instance writes
		/// zero-length arrays.
		/// </summary>
		public File2CD()
		{
			header		= new File2CFHelper.HighLevel.CD.Header();
			categories	= new Dictionary<string, File2CFHelper.HighLevel.CD.Category>();
			variables	= new Dictionary<string, File2CFHelper.HighLevel.CD.Variable>();
			accessLevels= new Dictionary<string, File2CFHelper.HighLevel.CD.AccessLevel>();
			watchGroups	= new Dictionary<string, File2CFHelper.HighLevel.CD.WatchGroup>();
			setups		= new Dictionary<string, File2CFHelper.HighLevel.CD.Setup>();
			conditions	= new Dictionary<string, File2CFHelper.HighLevel.CD.Condition>();
			customs		= new Dictionary<string, File2CFHelper.HighLevel.CD.Custom>();
		}

		#region properties
		/// <summary>
		/// Setters store the caller's object as is; with a null one Save throws, and Load returns
		/// false once it reaches that part.
		/// </summary>
		public File2CFHelper.HighLevel.CD.Header Header
		{
			get{ return header; }
			set{ header=value; }
		}
		
		public Dictionary<string, File2CFHelper.HighLevel.CD.Category> Categories
		{
			get{ return categories; }
			set{ categories=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.Variable> Variables
		{
			get{ return variables; }
			set{ variables=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.AccessLevel> AccessLevels
		{
			get{ return accessLevels; }
			set{ accessLevels=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.WatchGroup> WatchGroups
		{
			get{ return watchGroups; }
			set{ watchGroups=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.Setup> Setups
		{
			get{ return setups; }
			set{ setups=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.Condition> Conditions
		{
			get{ return conditions; }
			set{ conditions=value; }
		}

		public Dictionary<string, File2CFHelper.HighLevel.CD.Custom> Customs
		{
			get{ return customs; }
			set{ customs=value; }
		}

		#endregion properties
		
		/// <summary>
		/// loads 2CD file
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool Load(string filename)
		{
			// Any failure, from a missing file or bad XML to a duplicate key, becomes false;
			// entries added before the failure stay in the dictionaries.
			try
			{
				// ReadFile assigns the deserialized object through the ref parameter, replacing
				// this empty one.
				File2CFHelper.LowLevel.File2CD.File2CD object_file = new File2CFHelper.LowLevel.File2CD.File2CD();
				file2CDIO.ReadFile(filename, ref object_file);
				// Entries are added to whatever the dictionaries already hold, so a second Load on
				// the same instance fails at the first repeated name.
				return ExtractRawData(object_file);
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Saves 2CD file
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool Save(string filename)
		{
			// Nothing is caught here: write errors from file2CDIO reach the caller, and since
			// FillRawData returns true, Save either returns true or throws.
			File2CFHelper.LowLevel.File2CD.File2CD object_file = new File2CFHelper.LowLevel.File2CD.File2CD();
			if(FillRawData(object_file))
			{
				file2CDIO.WriteFile(filename, object_file);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Extracts structure XML object to dictionaries
		/// </summary>
		/// <param name="file2cd"></param>
		private bool ExtractRawData(File2CFHelper.LowLevel.File2CD.File2CD file2cd)
		{

			header.Filename2CF	= file2cd.FILENAME2CF;
			header.Version2CF	= file2cd.VERSION2CF;

			// A null section array is skipped, leaving that dictionary unchanged.
			if(file2cd.CATEGORIES != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.Category c in file2cd.CATEGORIES)
				{
					File2CFHelper.HighLevel.CD.Category theCategory = new File2CFHelper.HighLevel.CD.Category(c.NAME);
					theCategory.Hide=c.HIDE;
									
					// The category is stored before its variables are read, so a duplicate
					// variable name inside it throws with the category already added.
					categories.Add(theCategory.Name, theCategory);
							
					if(c.VARIABLES != null)
					{
						foreach(File2CFHelper.LowLevel.File2CD.Variable v in c.VARIABLES)
						{
							// Only the name is kept, as both key and value; other attributes on a
							// category's variables are dropped.
							theCategory.Variables.Add(v.NAME, v.NAME);
						}
					}
				}
			}

			if(file2cd.VARIABLES != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.Variable v in file2cd.VARIABLES)
				{
					File2CFHelper.HighLevel.CD.Variable theVariable = new File2CFHelper.HighLevel.CD.Variable(v.NAME);
					// Top-level variables keep only name, access level and note; WATCH, LOG, GRAPH
					// and EVENT are not read and go back out as 0.
					theVariable.AccessLevel=v.ACCESSLEVEL;
					theVariable.Note=v.NOTE;

					variables.Add(theVariable.VarName, theVariable);
				}
			}
			
			if(file2cd.ACCESSLEVELS != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.AccessLevel ac in file2cd.ACCESSLEVELS)
				{
					File2CFHelper.HighLevel.CD.AccessLevel theAccessLevel = new File2CFHelper.HighLevel.CD.AccessLevel(ac.NAME);
					theAccessLevel.Level=ac.LEVEL;
					theAccessLevel.Password = ac.PASSWORD;
					accessLevels.Add(theAccessLevel.Name, theAccessLevel);
				}
			}

			if(file2cd.WATCHGROUPS != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.WatchGroup wg in file2cd.WATCHGROUPS)
				{
					File2CFHelper.HighLevel.CD.WatchGroup theWatchGroup = new File2CFHelper.HighLevel.CD.WatchGroup(wg.NAME);
					
					if(wg.VARIABLES != null)
					{
						foreach(File2CFHelper.LowLevel.File2CD.Variable v in wg.VARIABLES)
						{
							File2CFHelper.HighLevel.CD.WatchVariable wv = new File2CFHelper.HighLevel.CD.WatchVariable(v.NAME);
							// Only 1 maps to true; 0, 2 or any other number becomes false and is
							// saved back as 0. ACCESSLEVEL and NOTE of these records are ignored.
							wv.Logged=(v.LOG==1?true:false);
							wv.Watched=(v.WATCH==1?true:false);
							wv.Graphed=(v.GRAPH==1?true:false);
							wv.EventWatched=(v.EVENT==1?true:false);
							theWatchGroup.Variables.Add(wv.Name, wv);
						}
					}
					
					// The group is added only after all its variables, so a duplicate variable
					// name leaves the group out of watchGroups.
					watchGroups.Add(theWatchGroup.Name, theWatchGroup);
				}
			}

			if(file2cd.SETUPS != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.Setup s in file2cd.SETUPS)
				{
					File2CFHelper.HighLevel.CD.Setup theSetup = new File2CFHelper.HighLevel.CD.Setup(s.NAME);
					
					if(s.VARIABLES != null)
					{
						foreach(File2CFHelper.LowLevel.File2CD.SetupVariable sv in s.VARIABLES)
						{
							File2CFHelper.HighLevel.CD.SetupVariable setupVariable = new File2CFHelper.HighLevel.CD.SetupVariable(sv.NAME);
							setupVariable.Value=sv.VALUE;
							// Casting an int to an enum does no range check, so an unlisted number
							// is kept and written back unchanged.
							setupVariable.Visibility= (File2CFHelper.HighLevel.CD.VisibilityOption)sv.VISIBILITY;
							theSetup.Variables.Add(setupVariable.Name, setupVariable);
						}
					}
					
					setups.Add(theSetup.Name, theSetup);
				}
			}

			if(file2cd.CONDITIONS != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.Condition con in file2cd.CONDITIONS)
				{
					File2CFHelper.HighLevel.CD.Condition theCondition = new File2CFHelper.HighLevel.CD.Condition(con.NAME);
					theCondition.Var1	= con.VAR1;
					theCondition.Op		= con.OP;
					theCondition.Var2a	= con.VAR2A;
					theCondition.Var2b	= con.VAR2B;
					theCondition.ConstA	= con.CONST_A;
					theCondition.ConstB	= con.CONST_B;
					
					conditions.Add(theCondition.Name, theCondition);
				}
			}

			if(file2cd.CUSTOMS != null)
			{
				foreach(File2CFHelper.LowLevel.File2CD.Custom c in file2cd.CUSTOMS)
				{
					File2CFHelper.HighLevel.CD.Custom custom = new File2CFHelper.HighLevel.CD.Custom();
					custom.App	= c.APP;
					custom.Name	= c.NAME;
					custom.Value = c.VALUE;

					string item_key;

					// App "Ui" with Name "Color" gives key "Ui.Color"; a null or empty App gives
					// "Color". A custom with empty App and Name "Ui.Color" would therefore collide
					// with the first, and Add throws.
					if(!string.IsNullOrEmpty(custom.App))
					{
						item_key = custom.App + "." + custom.Name;
					}
					else
					{
						item_key = custom.Name;
					}
					customs.Add(item_key, custom);
				}
			}

			return true;
		}

		/// <summary>
		/// Fills XML structure object from dictionaries
		/// </summary>
		/// <param name="file2cd"></param>
		private bool FillRawData(File2CFHelper.LowLevel.File2CD.File2CD file2cd)
		{
			file2cd.FILENAME2CF = header.Filename2CF;
			// Narrowed to byte to match the VERSION2CF field.
			file2cd.VERSION2CF=(byte)header.Version2CF;
			
			// Each array is sized from the dictionary Count and filled in enumeration order, so an
			// empty dictionary gives a zero-length array, not null.
			file2cd.CATEGORIES = new File2CFHelper.LowLevel.File2CD.Category[categories.Count];
			int pos = 0;
			foreach(File2CFHelper.HighLevel.CD.Category category in categories.Values)
			{
				file2cd.CATEGORIES[pos] = new File2CFHelper.LowLevel.File2CD.Category();
				file2cd.CATEGORIES[pos].NAME=category.Name;
				file2cd.CATEGORIES[pos].HIDE=category.Hide;
				// Nested variables get only NAME, taken from the dictionary values rather than the
				// keys; their int attributes stay 0.
				file2cd.CATEGORIES[pos].VARIABLES = new File2CFHelper.LowLevel.File2CD.Variable[category.Variables.Count];
				int cv_pos = 0;
				foreach(string varName in category.Variables.Values)
				{
					file2cd.CATEGORIES[pos].VARIABLES[cv_pos] = new File2CFHelper.LowLevel.File2CD.Variable();
					file2cd.CATEGORIES[pos].VARIABLES[cv_pos].NAME=varName;
					cv_pos++;
				}
				pos++;
			}

			file2cd.VARIABLES = new File2CFHelper.LowLevel.File2CD.Variable[variables.Count];
			pos = 0;
			foreach(File2CFHelper.HighLevel.CD.Variable variable in variables.Values)
			{
				file2cd.VARIABLES[pos] = new File2CFHelper.LowLevel.File2CD.Variable();
				file2cd.VARIABLES[pos].NAME=variable.VarName;
				// WATCH, LOG, GRAPH and EVENT are left at 0 for top-level variables.
				file2cd.VARIABLES[pos].ACCESSLEVEL=variable.AccessLevel;
				file2cd.VARIABLES[pos].NOTE=variable.Note;
				pos++;
			}

			file2cd.ACCESSLEVELS = new File2CFHelper.LowLevel.File2CD.AccessLevel[accessLevels.Count];
			pos = 0;
			foreach(File2CFHelper.HighLevel.CD.AccessLevel accessLevel in accessLevels.Values)
			{
				file2cd.ACCESSLEVELS[pos]= new File2CFHelper.LowLevel.File2CD.AccessLevel();
				file2cd.ACCESSLEVELS[pos].NAME=accessLevel.Name;
				file2cd.ACCESSLEVELS[pos].LEVEL=accessLevel.Level;
				file2cd.ACCESSLEVELS[pos].PASSWORD=accessLevel.Password;
				pos++;
			}

			file2cd.WATCHGROUPS = new File2CFHelper.LowLevel.File2CD.WatchGroup[watchGroups.Count];
			pos = 0;
			int wg_pos = 0;
			foreach(File2CFHelper.HighLevel.CD.WatchGroup watchGroup in watchGroups.Values)
			{
				file2cd.WATCHGROUPS[pos] = new File2CFHelper.LowLevel.File2CD.WatchGroup();
				file2cd.WATCHGROUPS[pos].NAME=watchGroup.Name;
				file2cd.WATCHGROUPS[pos].VARIABLES = new File2CFHelper.LowLevel.File2CD.Variable[watchGroup.Variables.Count];

				// Restarts per group because it indexes that group's own VARIABLES array.
				wg_pos=0;
				foreach(File2CFHelper.HighLevel.CD.WatchVariable watchVariable in watchGroup.Variables.Values)
				{
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos] = new File2CFHelper.LowLevel.File2CD.Variable();
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos].NAME=watchVariable.Name;
					// Flags go out as 1 or 0, matching the ==1 test used when loading.
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos].LOG	  =(watchVariable.Logged==true)?(byte)1:(byte)0;
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos].WATCH  =(watchVariable.Watched==true)?(byte)1:(byte)0;
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos].GRAPH  =(watchVariable.Graphed==true)?(byte)1:(byte)0;
					file2cd.WATCHGROUPS[pos].VARIABLES[wg_pos].EVENT  =(watchVariable.EventWatched==true)?(byte)1:(byte)0;
					wg_pos++;
				}
				pos++;
			}

			file2cd.SETUPS = new File2CFHelper.LowLevel.File2CD.Setup[setups.Count];
			pos = 0;
			int v_pos = 0;
			foreach(File2CFHelper.HighLevel.CD.Setup setup in setups.Values)
			{
				file2cd.SETUPS[pos] = new File2CFHelper.LowLevel.File2CD.Setup();
				file2cd.SETUPS[pos].NAME=setup.Name;
				file2cd.SETUPS[pos].VARIABLES = new File2CFHelper.LowLevel.File2CD.SetupVariable[setup.Variables.Count];

				v_pos=0;
				foreach(File2CFHelper.HighLevel.CD.SetupVariable setupVariable in setup.Variables.Values)
				{
					file2cd.SETUPS[pos].VARIABLES[v_pos] = new File2CFHelper.LowLevel.File2CD.SetupVariable();
					file2cd.SETUPS[pos].VARIABLES[v_pos].NAME=setupVariable.Name;
					file2cd.SETUPS[pos].VARIABLES[v_pos].VALUE=setupVariable.Value;
					file2cd.SETUPS[pos].VARIABLES[v_pos].VISIBILITY=(int)setupVariable.Visibility;
					v_pos++;
				}
				pos++;
			}

			file2cd.CONDITIONS = new File2CFHelper.LowLevel.File2CD.Condition[conditions.Count];
			pos=0;
			foreach(File2CFHelper.HighLevel.CD.Condition condition in conditions.Values)
			{
				file2cd.CONDITIONS[pos] = new File2CFHelper.LowLevel.File2CD.Condition();
				file2cd.CONDITIONS[pos].NAME	= condition.Name;
				file2cd.CONDITIONS[pos].VAR1	= condition.Var1;
				file2cd.CONDITIONS[pos].OP		= condition.Op;
				file2cd.CONDITIONS[pos].VAR2A	= condition.Var2a;
				file2cd.CONDITIONS[pos].VAR2B	= condition.Var2b;
				file2cd.CONDITIONS[pos].CONST_A	= condition.ConstA;
				file2cd.CONDITIONS[pos].CONST_B	= condition.ConstB;
				pos++;
			}

			file2cd.CUSTOMS = new File2CFHelper.LowLevel.File2CD.Custom[customs.Count];
			pos=0;
			// Only APP, NAME and VALUE are written; the dictionary key is not stored but rebuilt
			// from App and Name on the next Load, so a custom filed under another key comes back
			// as App.Name.
			foreach(File2CFHelper.HighLevel.CD.Custom custom in customs.Values)
			{
				file2cd.CUSTOMS[pos] = new File2CFHelper.LowLevel.File2CD.Custom();
				file2cd.CUSTOMS[pos].APP	= custom.App;
				file2cd.CUSTOMS[pos].NAME	= custom.Name;
				file2cd.CUSTOMS[pos].VALUE	= custom.Value;
				pos++;
			}
			
			// Always true, so Save always goes on to write.
			return true;
		}
	}
}
