using System;

// Starts the game: loads Loading, or the scene named on the command line, and reads one command
// a line from standard input (see Player.run).
var player = new Player(args.Length > 0 ? args[0] : "Loading");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    player.run(line);
