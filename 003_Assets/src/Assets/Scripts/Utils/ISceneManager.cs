/*
 * Contract for a source of the available scenes, as a list of strings.
 */
using System.Collections.Generic;

public interface ISceneManager
{
    List<string> GetAvailableScenes();
}
