using System;

// Starts the game's registration window and ads, then takes one command a line (see README).
Host host = new Host(Console.Out);
while (host.Execute(Console.ReadLine() ?? "quit")) {
}
