/*
 * Entry point that shows FormMain and runs its message loop.
 */
using System;
using System.Windows.Forms;

namespace DaltaRia {
    static class Program {
        [MTAThread()]
        static void Main() {
            // Blocks until FormMain closes, after which Main returns.
            Application.Run(new FormMain());
        }
    }
}
