/*
 * On start, makes the named scene the active one; that scene must already be loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#region Scene Loader
public class SetActiveScene : MonoBehaviour {
	#region Variables and Objects
	public string SceneName; // always the level name
	#endregion

	#region Consolidated Code
	void Start()
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneName));
	}
	#endregion
	}
#endregion
