/*
 * Event data holding a horizontal and a vertical drag offset, read and set through paired methods;
 * both offsets start at zero.
 */
using System;


public sealed class DragDeltaEventArgs : System.EventArgs {
    
    private double deltaX;
    
    private double deltaY;
    
    public DragDeltaEventArgs() {
    }
    
    public double DeltaX() {
        return this.deltaX;
    }
    
    public void DeltaX(double value) {
        this.deltaX = value;
    }
    
    public double DeltaY() {
        return this.deltaY;
    }
    
    public void DeltaY(double value) {
        this.deltaY = value;
    }
}
