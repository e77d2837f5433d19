using System;

namespace CoreData2D
{
    /// <summary>
    /// SelviNor-specific Exception for program logic.
    /// </summary>
    public class NPException : Exception
    {
        public NPException()
        {
        
        }

        public NPException( string msg ) : base( msg )
        {
				// Every message is also printed to the console when the exception is constructed.
				System.Console.WriteLine( msg );
        }
    } // End of NPException class
} // End of CoreData2D namespace
