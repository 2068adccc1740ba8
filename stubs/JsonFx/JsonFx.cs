// Stand-in for the JsonFx.Json namespace, which no registry serves; GoogleDriveDriver.cs names it in a using and calls nothing in it.
namespace JsonFx.Json { }
