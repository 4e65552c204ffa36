/*
 * Event argument type that carries one public integer value to handlers.
 */
using System;

namespace HKCatcher
{
    class MyEventArgs: EventArgs
    {   
        public int value;

        public MyEventArgs() : base()
        {

        }
    }
}
