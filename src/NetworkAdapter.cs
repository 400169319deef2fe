namespace ConfiguratorUI
{
    public class NetworkAdapter
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int ID { get; set; }
        public string Address { get; set; }
    }
}
