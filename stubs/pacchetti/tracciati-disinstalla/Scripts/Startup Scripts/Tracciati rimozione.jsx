// Tracciati: pulizia al primo avvio dopo la disinstallazione
#targetengine "tracciati"
