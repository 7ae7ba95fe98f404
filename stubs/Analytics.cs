// Stand-in for the analytics service: nothing is sent; each hit is printed as one line.
using System;

public static class Analytics
{
    public static void LogScreen(string screen) => Console.WriteLine("[Analytics] screen: " + screen);

    public static void LogEvent(string category, string action, string label, long value) =>
        Console.WriteLine($"[Analytics] event: {category} / {action} / {label} / {value}");

    public static void LogTiming(string category, long interval, string name, string label) =>
        Console.WriteLine($"[Analytics] timing: {category} / {interval} / {name} / {label}");
}
