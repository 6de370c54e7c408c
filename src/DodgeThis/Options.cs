using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace DodgeThis
{
    /// <summary>
    /// The player's settings, saved as a small XML file in the user's application-data folder.
    /// </summary>
    public class Options
    {
        public Resolution Resolution { get; set; } = Resolution.res800x600;
        public bool FullScreen { get; set; }
        public bool MusicEnabled { get; set; } = true;
        public bool SoundEnabled { get; set; } = true;
        /// <summary>1 to 5 a team; the bench has five places.</summary>
        public int NumberOfPlayers { get; set; } = 3;
        /// <summary>1 to 6; six fit the court's length.</summary>
        public int NumberOfBalls { get; set; } = 4;
        /// <summary>Minutes.</summary>
        public int MatchLength { get; set; } = 3;
        /// <summary>"arena", "school" or "space".</summary>
        public string Venue { get; set; } = "arena";
        /// <summary>"low", "medium" or "high".</summary>
        public string Sensitivity1 { get; set; } = "medium";
        public string Sensitivity2 { get; set; } = "medium";
        public bool InvertYAxis1 { get; set; }
        public bool InvertYAxis2 { get; set; }

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "DodgeThis", "options.xml"); }
        }

        /// <summary>
        /// Reads the saved values; without a saved file the defaults stay.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FilePath))
                return;
            Options saved;
            using (FileStream stream = File.OpenRead(FilePath))
                saved = (Options)new XmlSerializer(typeof(Options)).Deserialize(stream);
            foreach (PropertyInfo property in typeof(Options).GetProperties())
                property.SetValue(this, property.GetValue(saved));
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
                new XmlSerializer(typeof(Options)).Serialize(stream, this);
        }

        /// <summary>
        /// Sizes the back buffer by Resolution ("res800x600" is 800 by 600) and sets full screen.
        /// </summary>
        public void ApplyDisplay(GraphicsDeviceManager graphics)
        {
            string[] size = Resolution.ToString().Substring(3).Split('x');
            graphics.PreferredBackBufferWidth = int.Parse(size[0]);
            graphics.PreferredBackBufferHeight = int.Parse(size[1]);
            graphics.IsFullScreen = FullScreen;
            if (graphics.GraphicsDevice != null)
                graphics.ApplyChanges();
        }
    }
}
