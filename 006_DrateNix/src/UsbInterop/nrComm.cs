// The namespace that ITransport.cs imports with `using nrComm;`. No file of the source names a
// type of it, so it is declared here with no members.
namespace nrComm
{
}
