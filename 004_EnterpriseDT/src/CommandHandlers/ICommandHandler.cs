/*
 * Contract for a handler that receives one path string through Handle, and which also carries the
 * members it inherits from Ol9nSTLRAiwNh2q6rrM.fl.
 */
namespace CommandHandlers {
  internal interface ICommandHandler : Ol9nSTLRAiwNh2q6rrM.fl {
    void Handle( string path );
  }
}
