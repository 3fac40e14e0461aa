using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Model matching: the simulator's installed models, and which local model stands in for a model
	/// that another user flies. Written for this version from its callers (MainForm, AircraftForm,
	/// EditAllMatchingForm, EditSingleMatchingForm, DefaultModelForm and ðõä, whose key-A name for it
	/// is ïïñöïùôëñí).
	/// </summary>
	public class Substitution
	{
		/// <summary>
		/// How a model was matched: not at all (the model itself is used), by the user's substitution,
		/// automatically by type, or the default model.
		/// </summary>
		public enum Type { None, Substitute, Auto, Default };

		/// <summary>
		/// One installed model, from a [fltsim.N] section of an aircraft.cfg file.
		/// </summary>
		public class Model
		{
			public string manufacturer = "";
			public string type = "";
			public string variation = "";
			public string title = "";
			/// <summary>
			/// The model's ui_typerole as a number (see GetTypeRole), 0 when it has none.
			/// </summary>
			public int typerole;
			/// <summary>
			/// The number of smoke effects in the model's [SMOKESYSTEM] section.
			/// </summary>
			public int smoke;
		}

		/// <summary>
		/// Setting that names the simulator's folder, scanned by ScanForModels.
		/// </summary>
		public const string FolderSetting = "SimulatorFolder";

		const string ModelsFile = "models.txt";
		const string SubstitutionsFile = "substitutions.txt";

		MainForm main;

		/// <summary>
		/// Installed models, as found by the last scan.
		/// </summary>
		public List<Model> models = new List<Model>();

		/// <summary>
		/// The user's substitutions: the title of another user's model, and the local model used for it.
		/// </summary>
		public Dictionary<string, Model> substitutions = new Dictionary<string, Model>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The models of other users (and of the recorder) loaded in the simulator now: simulator object
		/// id, model title.
		/// </summary>
		public Dictionary<int, string> loadedModels
		{
			get
			{
				Dictionary<int, string> loaded = new Dictionary<int, string>();
				foreach (ðõä.ãúä obj in main.sim.aircrafts)
				{
					if (obj.úäöñôãäå && obj.òêùåóàì)
					{
						loaded[(int)obj.þÿôôø] = obj.ìèÿþàñëòìü;
					}
				}
				return loaded;
			}
		}

		public Substitution(MainForm main)
		{
			this.main = main;
			Load();
		}

		string ModelsPath { get { return Path.Combine(main.storageFolder, ModelsFile); } }
		string SubstitutionsPath { get { return Path.Combine(main.storageFolder, SubstitutionsFile); } }

		/// <summary>
		/// The number that stands for a ui_typerole text in matching and on the network: 0 for none, else
		/// 1 to 255 from the text (case and surrounding spaces ignored), the same on every machine.
		/// </summary>
		public static int GetTypeRole(string typerole)
		{
			string text = typerole.Trim().ToLowerInvariant();
			if (text.Length == 0)
			{
				return 0;
			}
			uint hash = 2166136261;
			foreach (char c in text)
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)(hash % 255) + 1;
		}

		/// <summary>
		/// Find an installed model by title, or null.
		/// </summary>
		Model Find(string title)
		{
			return models.Find(m => m.title.Equals(title, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The type number of an installed model, 0 when the title is not installed.
		/// </summary>
		public int GetModelType(string title)
		{
			Model model = Find(title);
			return model != null ? model.typerole : 0;
		}

		/// <summary>
		/// The number of smoke effects of an installed model, 0 when the title is not installed.
		/// </summary>
		public int ñâñøþâûêëôíâã(string title)
		{
			Model model = Find(title);
			return model != null ? model.smoke : 0;
		}

		/// <summary>
		/// Choose the local model for another user's model: the user's substitution first, then the
		/// model itself when it is installed, then the first installed model of the same type, then the
		/// default model. With no models scanned the title is kept as it is.
		/// </summary>
		public void Match(string title, int typerole, out string substituteTitle, out Type matchType)
		{
			Model model;
			if (substitutions.TryGetValue(title, out model))
			{
				substituteTitle = model.title;
				matchType = Type.Substitute;
				return;
			}

			model = Find(title);
			if (model != null || models.Count == 0)
			{
				substituteTitle = model != null ? model.title : title;
				matchType = Type.None;
				return;
			}

			model = typerole != 0 ? models.Find(m => m.typerole == typerole) : null;
			if (model != null)
			{
				substituteTitle = model.title;
				matchType = Type.Auto;
				return;
			}

			// the default model: a 172 when there is one, as DefaultModelForm offers, else the first
			model = models.Find(m => m.type.Contains("172")) ?? models[0];
			substituteTitle = model.title;
			matchType = Type.Default;
		}

		/// <summary>
		/// Let the user choose the model used for a title. Returns true when a substitution was stored.
		/// </summary>
		public bool Substitute(string title, int typerole)
		{
			EditSingleMatchingForm form = new EditSingleMatchingForm(main, title, typerole);
			if (form.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			lock (main)
			{
				Model model = Find(form.GetSubstituteTitle());
				if (model == null)
				{
					return false;
				}
				substitutions[title] = model;
				Save();
				// objects flying this model are created again with the new match
				main.sim.RemoveObjects(title);
			}
			return true;
		}

		/// <summary>
		/// Scan the aircraft.cfg files under the simulator folder setting, keep the models found and
		/// store them in the storage folder.
		/// </summary>
		public void ScanForModels()
		{
			string folder = Settings.ReadString(FolderSetting);
			if (folder.Length == 0 || !Directory.Exists(folder))
			{
				main.MessageBoxAlert("Simulator folder not found: '" + folder + "'. Set " + FolderSetting + " to the simulator's folder.", "JoinFS: Scan models");
				return;
			}

			models.Clear();
			// the simulator's aircraft are under SimObjects (FSX, Prepar3D) or Aircraft (FS2004)
			bool found = false;
			foreach (string sub in new string[] { "SimObjects", "Aircraft" })
			{
				string path = Path.Combine(folder, sub);
				if (Directory.Exists(path))
				{
					ScanFolder(path);
					found = true;
				}
			}
			if (!found)
			{
				ScanFolder(folder);
			}

			SaveModels();
			main.LogLine("Scanned " + models.Count + " models in " + folder);
		}

		void ScanFolder(string folder)
		{
			try
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					if (Path.GetFileName(file).Equals("aircraft.cfg", StringComparison.OrdinalIgnoreCase))
					{
						ReadConfig(file);
					}
				}
				foreach (string sub in Directory.GetDirectories(folder))
				{
					ScanFolder(sub);
				}
			}
			catch (Exception ex)
			{
				main.LogLine("Scan: " + ex.Message);
			}
		}

		/// <summary>
		/// Add the models of one aircraft.cfg file.
		/// </summary>
		void ReadConfig(string file)
		{
			List<Dictionary<string, string>> fltsims = new List<Dictionary<string, string>>();
			Dictionary<string, string> general = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> section = null;
			int smoke = 0;
			bool inSmoke = false;

			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.StartsWith("["))
				{
					string name = line.Trim('[', ']', ' ').ToLowerInvariant();
					inSmoke = name == "smokesystem";
					section = null;
					if (name.StartsWith("fltsim."))
					{
						section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						fltsims.Add(section);
					}
					else if (name == "general")
					{
						section = general;
					}
					continue;
				}

				int equals = line.IndexOf('=');
				if (equals <= 0)
				{
					continue;
				}
				string key = line.Substring(0, equals).Trim();
				if (inSmoke)
				{
					if (key.StartsWith("smoke.", StringComparison.OrdinalIgnoreCase))
					{
						smoke++;
					}
					continue;
				}
				if (section != null)
				{
					string value = line.Substring(equals + 1);
					int comment = value.IndexOf("//");
					if (comment >= 0)
					{
						value = value.Substring(0, comment);
					}
					section[key] = value.Trim().Trim('"').Trim();
				}
			}

			foreach (Dictionary<string, string> fltsim in fltsims)
			{
				string title = Value(fltsim, general, "title");
				if (title.Length == 0 || Find(title) != null)
				{
					continue;
				}
				Model model = new Model();
				model.title = title;
				model.manufacturer = Value(fltsim, general, "ui_manufacturer");
				model.type = Value(fltsim, general, "ui_type");
				if (model.type.Length == 0)
				{
					model.type = title;
				}
				model.variation = Value(fltsim, general, "ui_variation");
				model.typerole = GetTypeRole(Value(fltsim, general, "ui_typerole"));
				model.smoke = smoke;
				models.Add(model);
			}
		}

		static string Value(Dictionary<string, string> fltsim, Dictionary<string, string> general, string key)
		{
			string value;
			if (fltsim.TryGetValue(key, out value) || general.TryGetValue(key, out value))
			{
				return value;
			}
			return "";
		}

		void SaveModels()
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(ModelsPath))
				{
					foreach (Model model in models)
					{
						writer.WriteLine(model.title + "\t" + model.manufacturer + "\t" + model.type + "\t" + model.variation + "\t" + model.typerole + "\t" + model.smoke);
					}
				}
			}
			catch (Exception ex)
			{
				main.LogLine("Models: " + ex.Message);
			}
		}

		/// <summary>
		/// Store the user's substitutions in the storage folder.
		/// </summary>
		public void Save()
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(SubstitutionsPath))
				{
					foreach (KeyValuePair<string, Model> entry in substitutions)
					{
						writer.WriteLine(entry.Key + "\t" + entry.Value.title);
					}
				}
			}
			catch (Exception ex)
			{
				main.LogLine("Substitutions: " + ex.Message);
			}
		}

		/// <summary>
		/// Read the models of the last scan and the user's substitutions from the storage folder.
		/// </summary>
		public void Load()
		{
			Clear();
			substitutions.Clear();
			try
			{
				if (File.Exists(ModelsPath))
				{
					foreach (string line in File.ReadAllLines(ModelsPath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 6)
						{
							Model model = new Model();
							model.title = parts[0];
							model.manufacturer = parts[1];
							model.type = parts[2];
							model.variation = parts[3];
							int.TryParse(parts[4], out model.typerole);
							int.TryParse(parts[5], out model.smoke);
							models.Add(model);
						}
					}
				}
				if (File.Exists(SubstitutionsPath))
				{
					foreach (string line in File.ReadAllLines(SubstitutionsPath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 2)
						{
							// a substitute that is not installed now is kept, by title
							Model model = Find(parts[1]);
							if (model == null)
							{
								model = new Model();
								model.title = parts[1];
							}
							substitutions[parts[0]] = model;
						}
					}
				}
			}
			catch (Exception ex)
			{
				main.LogLine("Load models: " + ex.Message);
			}
		}

		/// <summary>
		/// Forget the models (the simulator has gone); the substitutions stay.
		/// </summary>
		public void Clear()
		{
			models.Clear();
		}
	}
}
