// Stand-in for the Tempo web API server (filled in by its issue).
var app = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder(args).Build();
app.Run();
