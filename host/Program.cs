//dotnet run --project host -- <track id> < moves.txt
new Host().Run(args[0], System.Console.In);
