namespace ConfiguratorUI
{
    public static class RepoInfo
    {
        // The repository and its release. MainWindow shows the release label (R followed by
        // digits) in its header.
        public const string RepoURL = "https://git.example/ConfiguratorUI/releases/tag/R1";
    }
}
