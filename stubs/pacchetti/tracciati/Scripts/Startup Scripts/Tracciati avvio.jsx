// Tracciati: avvio con Illustrator
#targetengine "tracciati"
