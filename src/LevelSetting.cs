/// <summary>
/// One level's configuration: its name and scene, a required level index (-1 by default),
/// experience and money rewards, and superDuration (1 by default).
/// </summary>
public class LevelSetting : PropertyComponent
{

    public LevelSetting()
    {
    }

    new public LevelSettingProperty property
    {
        get { return (LevelSettingProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(LevelSettingProperty);
    }

    public class LevelSettingProperty
    {
        public string name;
		public string sceneName;
        public int requiredLevelIndex = -1;
        public int expGain;
        public int moneyGain;
        public int superDuration = 1;
    }
}
