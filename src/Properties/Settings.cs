namespace IntraVUE_plant_layout_exporter.Properties {
    internal sealed partial class Settings {
        // Mono saves a setting that was never read as empty: read them all once, so that the first Save,
        // made while MainForm_Load fills the first field, keeps the defaults of the others.
        public Settings() {
            foreach (global::System.Configuration.SettingsProperty property in this.Properties) {
                // Reading the indexer is enough to load the value. The result itself is unused.
                object value = this[property.Name];
            }
        }
    }
}
