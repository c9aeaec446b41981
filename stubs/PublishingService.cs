// Stand-in for the publishing and ads SDK: it shows no ads; being asked for it prints one line.
public class PublishingService
{
    public static PublishingService Instance
    {
        get
        {
            System.Console.WriteLine("PublishingService is asked for a rewarded video");
            return new PublishingService();
        }
    }
}
