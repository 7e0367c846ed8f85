/*
 * Serializable holder for one version string, which FileHandling.CheckCurrentVersion parses from
 * JSON.
 */
using System;

[Serializable]
public class AppVersion {
    public string version;
}
