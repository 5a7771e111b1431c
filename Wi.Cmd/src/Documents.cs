namespace Wi.Cmd
{
    /// <summary>
    /// Documents command: Articles over the "hoxdocs" container.
    /// </summary>
    public class Documents : Articles, ICmd
    {
        public Documents()
        {
            ContainerName = "hoxdocs";
        }
    }
}
