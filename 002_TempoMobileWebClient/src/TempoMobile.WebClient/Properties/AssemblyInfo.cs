using System.Runtime.CompilerServices;

// WebApiClient's constructor is internal: the Android head subclasses it; the tests drive BaseClient.
[assembly: InternalsVisibleTo("TempoMobile.Droid")]
[assembly: InternalsVisibleTo("TempoMobile.Tests")]
