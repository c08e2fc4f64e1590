// The phone stand-in on the command line: prints the screen, then takes one command a line.
using DraleRen.Device;

var phone = new Phone(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DraleRen.Device"));
Console.WriteLine(phone.Screen());
for (var line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
{
    try
    {
        Console.WriteLine(phone.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
}
