/*
 * A person whose size can be set once; a second assignment throws.
 */
using System;
using System.Drawing;

namespace FogofDM
{
    class Person
    {
        private Size size;
        public Size Size { 
            get { return size; } 
            set
            {
                // The check compares against Size.Empty, so assigning Size.Empty leaves the size
                // open to another assignment.
                if(size == Size.Empty)
                {
                    size = value;
                }
                else
                {
                    throw new Exception("Size property has already been assigned. You can't assign value again.");
                }
            }
        }
        private string name;



    }
}
