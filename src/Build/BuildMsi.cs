using IBuilder.Data;

namespace IBuilder
{
    public class BuildMsi
    {
        Package package;
        string outPath;

        public BuildMsi(Package package, string outPath)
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
