using System.Collections.Generic;
using ZALVETIA.Essentials;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// The characters of the loaded level, in the order they were enabled.
    /// </summary>
    public class CharacterRegistry : SingletonInitializationBehaviour<CharacterRegistry>
    {
        private readonly List<Character> levelCharacters = new List<Character>();

        public IList<Character> LevelCharacters => levelCharacters;

        public void Register(Character character)
        {
            levelCharacters.Add(character);
            SetChanged();
        }

        public void Unregister(Character character)
        {
            levelCharacters.Remove(character);
            SetChanged();
        }
    }
}
