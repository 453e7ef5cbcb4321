/*
 * Gameplay, graphics and audio settings held as one object, read lazily with XmlSerializer from a
 * per-user isolated-storage file named Settings. The first read of Current deserializes that file,
 * or makes defaults if there is none, then verifies each section; a failed check deletes the file,
 * shows a message and falls back to defaults. CheckChanged writes the object back only when
 * Changed is set.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using DorriRio.Presentation.Theme;

namespace CombatPool.Settings
{
	public class Settings
	{
		public Gameplay Gameplay = new Gameplay();
		public Graphics Graphics = new Graphics();
		public Audio Audio = new Audio();
		
		protected static Settings _Current;
		
		public static Settings Current
		{
			get
			{
				if (_Current == null)
				{
					using (var store = IsolatedStorageFile.GetUserStoreForDomain())
					{
						if (store.FileExists("Settings"))
						{
							using (Stream file = store.OpenFile("Settings", FileMode.Open, FileAccess.Read))
							{
								XmlSerializer serializer = new XmlSerializer(typeof(Settings));
								XmlReaderSettings readerSettings = new XmlReaderSettings();
								// DTDs are refused and no resolver is set, so the reader never
								// loads external resources while reading the file.
								readerSettings.DtdProcessing = DtdProcessing.Prohibit;
								readerSettings.XmlResolver = null;
								using (XmlReader reader = XmlReader.Create(file, readerSettings))
									_Current = serializer.Deserialize(reader) as Settings;
								file.Close();
							}
						}
						else
						{
							_Current = new Settings();
						}
					}
					
					try
					{
						_Current.Graphics.Verify();
						_Current.Audio.Verify();
						_Current.Gameplay.Verify();
					}
					catch (InvalidSettingsException error)
					{
						// The message splices in the text of the failed check.
						Theme.Current.SetMessage("Could not load your settings as " + error.Message + Environment.NewLine + "The settings file has been erased and a new one created with default settings." + Environment.NewLine + "Any changes in the Settings menu have been lost.", true);
						
						using (var store = IsolatedStorageFile.GetUserStoreForDomain())
						{
							if (store.FileExists("Settings"))
								store.DeleteFile("Settings");
						}
						
						// The defaults are not written until something raises Changed and
						// CheckChanged runs.
						_Current = new Settings();
					}
				}
				
				return _Current;
			}
		}
		
		// Saving
		
		public bool Changed = false;
		
		public void CheckChanged()
		{
			if (Changed)
			{
				using (var store = IsolatedStorageFile.GetUserStoreForDomain())
				{
					// CreateNew throws if the file exists, so any old file is deleted first.
					if (store.FileExists("Settings"))
						store.DeleteFile("Settings");
					
					using (Stream file = store.OpenFile("Settings", FileMode.CreateNew, FileAccess.Write))
					{
						XmlSerializer serializer = new XmlSerializer(typeof(Settings));
						serializer.Serialize(file, this);
						file.Close();
					}
				}
				
				Changed = false;
			}
		}
	}
}
