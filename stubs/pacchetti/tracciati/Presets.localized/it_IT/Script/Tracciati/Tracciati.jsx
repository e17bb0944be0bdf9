// Tracciati: script del menu Script di Illustrator
alert("Tracciati");
