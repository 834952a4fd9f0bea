using IBuilder.Data;

namespace IBuilder
{
    public class BuildNsis
    {
        Package package;
        string outPath;

        public BuildNsis(Package package, string outPath)
        {
            this.package = package;
            this.outPath = outPath;
        }

        public void DoBuild()
        {
            throw new BuildException("not yet");
        }
    }
}
