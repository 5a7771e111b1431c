namespace Wi.Cmd
{
    /// <summary>
    /// Features command: Articles over the "hoxfeatures" container.
    /// </summary>
    public class Features : Articles, ICmd
    {
        public Features()
        {
            ContainerName = "hoxfeatures";
        }
    }
}
