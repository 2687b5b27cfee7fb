namespace NeverAlone.Cube { }
