/*
 * Keeps a most-recent-first list of RelayProjects in PlayerPrefs as one string of project folders
 * joined by '|'. Adding a project reads the stored list, puts the project at the front and writes
 * the list back. Reading rebuilds each project from its folder string, drops entries that are not
 * valid and rewrites the store, so invalid entries are removed on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;

public static class RecentProjectsManager
{
    private static string recentProjectsPrefKey = "rcntprjcts";
    private static char recentProjectsStringDelimiter = '|';

    public static void AddProjectToRecents(RelayProject project)
    {
        List<RelayProject> recents = GetRecents();

        // Inserting at index 0 puts the newest project first.
        recents.Insert(0, project);

        SetRecents(recents);
    }

    public static List<RelayProject> GetRecents()
    {
        List<RelayProject> recents = new List<RelayProject>();

        string recentsString = PlayerPrefs.GetString(recentProjectsPrefKey);

        if (string.IsNullOrEmpty(recentsString) == false)
        {
            // For example, "a|b" splits into "a" and "b", and each part is passed to the
            // RelayProject constructor as a folder string.
            string[] parts = recentsString.Split(recentProjectsStringDelimiter);
            foreach (string part in parts)
            {
                RelayProject project = new RelayProject(part);
                if (project.IsValid)
                {
                    recents.Add(project);
                }
            }
        }

        // Writes back the filtered list so invalid entries do not persist in PlayerPrefs.
        SetRecents(recents);

        return recents;
    }

    public static void SetRecents(List<RelayProject> recents)
    {
        List<string> encountered = new List<string>();

        foreach (RelayProject project in recents)
        {
            // Only projectFolder is stored, and it goes through SharedMethods.AddListValue with
            // true, so the saved string is built from that helper's result list.
            SharedMethods.AddListValue(encountered, project.projectFolder, true);
        }

        string joinedRecents = string.Join(recentProjectsStringDelimiter.ToString(), encountered);
        PlayerPrefs.SetString(recentProjectsPrefKey, joinedRecents);
    }
}
