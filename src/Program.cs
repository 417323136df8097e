namespace Config
{
    class Program
    {
        static void Main()
        {
            // Builds the settings with Config and sends one mail; command-line arguments are never
            // read.
            new SendMail().Send(new Config());
        }
    }
}
