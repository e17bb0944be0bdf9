// Etichette: pulizia al primo avvio dopo la disinstallazione
#targetengine "etichette"
