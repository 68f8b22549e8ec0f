namespace BrilaVan.Marketing
{
    /// <summary>
    /// JSON contracts of the nag message and more apps web service.
    /// </summary>
    public class NagMessageContract
    {
        public class GetNagMessageResponse
        {
            public string Message { get; set; }
            public string Url { get; set; }
        }

        public class AppInfo
        {
            public string AppId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Url { get; set; }
        }
    }
}
