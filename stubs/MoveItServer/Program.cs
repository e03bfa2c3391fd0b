// Stand-in for a MoveIT Transfer server, which can't be had here: a small part of its REST API
// under /api/v1, serving a folder on disk. Usage: MoveItServer FOLDER USER PASSWORD [ADDRESS]
// (ADDRESS defaults to http://127.0.0.1:5080; only its port is used, and it binds to 127.0.0.1).

if (args.Length < 3)
{
    Console.Error.WriteLine("Usage: MoveItServer FOLDER USER PASSWORD [ADDRESS]");
    return 1;
}

var app = MoveItServer.Create(args[0], args[1], args[2], args.Length > 3 ? args[3] : "http://127.0.0.1:5080");
app.Run();
return 0;
