// The usings the project had implicitly (SDK implicit usings).
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Windows.Forms;
