/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Framework.Managers;
using Skill.Framework.Audio;

public class GameEarlyInitializer : MonoBehaviour {
}
